/*
 * Shows an end-of-level report sheet with a 3D stamp that drops onto it. The constructor keeps the
 * textures, font and label texts and builds the camera matrices. WriteNew starts a report by
 * joining label prefixes with the level and name and resetting the stamp, then Win or Lose appends
 * the outcome to Result. Draw paints the sheet and, once Result differs from its reset prefix,
 * moves and draws the stamp, whose first bounce reveals the FENRAVIO image.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace IW
{
    class Summary
    {
        Texture2D Paper;
        Texture2D FENRAVIO;

        Rectangle Position;
        int Height;
        int Width;
        /// <summary>
        /// Z step the stamp moves on each Draw; negative while falling, positive after the bounce.
        /// </summary>
        private float D = -0.4f;
        SpriteFont Font;
        Model Stamp;
        SoundEffect Stamped;
        Vector3 StampPosition;
        Matrix View;
        Matrix Projection;
        Matrix[] Transforms;
        int Scale = 100;
        //Текст Задания
        string tLevelName;
        string tBugName;
        string tResult;
        string Report;
        string LevelName;
        string BugName;
        string Result;
        string Success;
        string Fail;
        
       
       public Summary(Texture2D paper,Texture2D fenravio,Model stamp, SoundEffect stamped,SpriteFont font,
           int width,int height,string success, string fail,string report, string result, string levelname, string bugname)
        
       {
           Stamped = stamped;
           // Side of the square FENRAVIO image in pixels, e.g. 128 for a 1280-wide screen.
           Scale = width / 10;
           StampPosition = Vector3.Zero;
           FENRAVIO = fenravio;
           Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), (float)width / (float)height, 1, 400);
           View = Matrix.CreateLookAt(new Vector3(0, 0, 30), new Vector3(0, 0, 0), Vector3.Up);
           Transforms = new Matrix[stamp.Bones.Count];
           // Bone transforms are copied once here and reused on every frame by DisplayStamp.
           stamp.CopyAbsoluteBoneTransformsTo(Transforms);
           Stamp = stamp;
           Font = font;
           Width = width;
           Height = height;
           Paper = paper;
           Success = success;
           Fail = fail;
           Report = report;
           tResult = result;
           tLevelName = levelname;
           tBugName = bugname;

       }
       public  void WriteNew(string level, string name)
       {
           // Starts the stamp at Z 13, moving 0.3 per Draw away from the camera at Z 30.
           D = -0.3f;
           StampPosition = new Vector3(-8, -5, 13);
           LevelName = tLevelName + level;
           BugName = tBugName + name;
           Result = tResult;
       }
       public void Win()
       {
           Result += Success;
        
       }
       public void Lose()
       {
           Result += Fail;
           
       }

       public void Draw(SpriteBatch spriteBatch,GraphicsDeviceManager Graphics)
       {
           
          
          
           spriteBatch.Begin();
           // Paper covers the middle two thirds across and twice the screen height, e.g. x 213,
           // width 853, height 1440 at 1280 × 720, leaving its lower half off screen.
           spriteBatch.Draw(Paper, new Rectangle(Width / 6, 0, Width * 4 / 6, Height * 2), Color.White);


           spriteBatch.DrawString(Font, Report, new Vector2(Width / 2-100, Height /10), Color.Black);
          
           
           spriteBatch.DrawString(Font, LevelName, new Vector2(Width/5 , Height/10*3), Color.Black);
           spriteBatch.DrawString(Font, BugName, new Vector2(Width/5, Height/10*4), Color.Black);
           spriteBatch.DrawString(Font, Result, new Vector2(Width/5, Height/10*5), Color.Black);
           // D only becomes non-negative after DisplayStamp reverses it, so the image appears once
           // the stamp first lands.
           if (D >= 0)
               spriteBatch.Draw(FENRAVIO, new Rectangle((int)(0.275f * Width), Height / 10 * 6, Scale, Scale), Color.White);
           

           spriteBatch.End();
           // The states left set are default depth, counter-clockwise culling, opaque blend and
           // linear wrap, replacing SpriteBatch's 2D states before the mesh draws.
           Graphics.GraphicsDevice.DepthStencilState = DepthStencilState.None;
           Graphics.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
           Graphics.GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;
           Graphics.GraphicsDevice.BlendState = BlendState.Opaque;
           Graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
           Graphics.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
           if (Result != tResult) DisplayStamp();
         
       }
       private void DisplayStamp()
       {
           StampPosition.Z += D;
          
           // From Z 13 at −0.3 per frame, the 54th frame reaches −3.2: the sound plays, D becomes
           // 0.15, Z moves to −2.9, then rises 0.15 per frame.
           if (StampPosition.Z < -3)
           {
               Stamped.Play();
               D *= (float)-0.5;
               StampPosition.Z += D*2;
           }

           foreach (ModelMesh mesh in Stamp.Meshes)
           {

               foreach (BasicEffect effect in mesh.Effects)
               {
                   effect.EnableDefaultLighting();
                   effect.LightingEnabled = true; // turn on the lighting subsystem.
                   effect.World = Transforms[mesh.ParentBone.Index] * Matrix.CreateScale(1.0f)* Matrix.CreateTranslation(StampPosition);
                   effect.View = View;
                   effect.Projection = Projection;
               }

               mesh.Draw();
           }
       }
       
    }
}
