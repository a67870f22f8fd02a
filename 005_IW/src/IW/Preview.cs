/*
 * Shows one skinned model on the hero-selection page. The constructor starts the "idle" clip from
 * the SkinningData in Model.Tag and fixes the projection. Update advances the clip and applies the
 * arrow keys to turn the model and move the camera, and Draw poses every mesh with the current
 * skin transforms.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SkinnedModel;

namespace IW
{
    /// <summary>
    /// The hero viewer of the hero-selection page: the hero's model plays its idle clip and turns
    /// with Left and Right; Up and Down move the camera closer or further.
    /// </summary>
    class Preview
    {
        GraphicsDeviceManager Graphics;
        Model Model;
        AnimationPlayer Animate;
        /// <summary>
        /// Angle around Z in radians; each frame a key is held adds or subtracts 0.05.
        /// </summary>
        float Rotation = 0;
        /// <summary>
        /// Camera distance, kept between 15 and 100 by Update.
        /// </summary>
        float Distance = 40;
        Matrix Projection;

        public Preview(GraphicsDeviceManager graphics, Model model)
        {
            Graphics = graphics;
            Model = model;
            // Model.Tag has to hold SkinningData with an "idle" clip, or the clip lookup throws.
            SkinningData skinningData = model.Tag as SkinningData;
            if (skinningData == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");
            Animate = new AnimationPlayer(skinningData);
            Animate.StartClip(skinningData.AnimationClips["idle"]);
            // The aspect ratio is read once here, from the viewport at construction time.
            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f),
                graphics.GraphicsDevice.Viewport.AspectRatio, 1.0f, 200.0f);
        }

        public void Update(GameTime gameTime, KeyboardState keyState)
        {
            // With relative time set to true, the clip moves on by the frame's time and loops past
            // its end.
            Animate.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
            if (keyState.IsKeyDown(Keys.Left))
                Rotation -= 0.05f;
            if (keyState.IsKeyDown(Keys.Right))
                Rotation += 0.05f;
            if (keyState.IsKeyDown(Keys.Up))
                Distance = Math.Max(15, Distance - 0.5f);
            if (keyState.IsKeyDown(Keys.Down))
                Distance = Math.Min(100, Distance + 0.5f);
        }

        public void Draw(GameTime gameTime)
        {
            // The states are set on every draw so those left by other drawing don't affect the
            // model.
            Graphics.GraphicsDevice.BlendState = BlendState.Opaque;
            Graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            Graphics.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            // The world's ground is the XY plane with Z up, as in the game.
            Matrix view = Matrix.CreateLookAt(new Vector3(0, -Distance, Distance / 2), new Vector3(0, 0, 5), Vector3.UnitZ);
            // With Distance 40, the view above puts the camera at (0, -40, 20), looking at a point
            // 5 units above the origin; bones holds one skin transform per bone, shared by every
            // effect.
            Matrix[] bones = Animate.GetSkinTransforms();
            foreach (ModelMesh mesh in Model.Meshes)
            {
                // Every effect of every mesh has to be a SkinnedEffect, or the foreach cast
                // throws.
                foreach (SkinnedEffect effect in mesh.Effects)
                {
                    effect.SetBoneTransforms(bones);
                    // Turns the model about the vertical Z axis.
                    effect.World = Matrix.CreateRotationZ(Rotation);
                    effect.View = view;
                    effect.Projection = Projection;
                    effect.EnableDefaultLighting();
                    effect.SpecularColor = new Vector3(0.15f, 0.15f, 0.15f);
                    effect.SpecularPower = 500;
                }
                mesh.Draw();
            }
        }
    }
}
