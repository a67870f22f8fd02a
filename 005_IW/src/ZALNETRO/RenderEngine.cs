/*
 * Draws the game world and its overlay through a shared View and Projection: UpdateCamera sets
 * View from a target position, then DisplayGround, Display, DisplayText and DisplayParticle all
 * use it. DisplayUI stacks the HUD in several sprite batches, two of them running custom effects
 * for greyscale and cooldown-masked skill icons. Sprite drawing changes device states, so
 * To3DReady must run before meshes are drawn after any sprite batch. Screen size sets the camera
 * clamp extents and background tiling, and ChangeResolution keeps them in step.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SkinnedModel;
using IW;
namespace ZALNETRO
{
	class RenderEngine
	{
		Effect AlphaShader;
		Effect BWShader;
		GraphicsDeviceManager Graphics;
		float ToSeeX;
		float CD;
		float ToSeeY;
		float Aspect;
		string CDString;
		int Width;
		int Help = 0;
		int Height;
		int BackRepeating;
		public int MaxX;
		public int MaxY;
		Matrix View = Matrix.CreateLookAt(new Vector3(0, 0, 30),
								new Vector3(0, 0, 0), Vector3.Up);
		Matrix Projection;
		public List<Texture2D> Icon = new List<Texture2D>();
		public Texture2D GroundTexture;
		public Texture2D SurfaceTexture;
		public Texture2D IconAlpha;
		BlendState Test;
		Model Ground;
		Matrix[] GroundTransforms;
		List<SpriteFont> Font;
		SpriteBatch SpriteBatch;
		List<Texture2D> GUI;
		public RenderEngine(float aspect, GraphicsDeviceManager graphics, Effect AShader, Effect BShader, Model ground, List<SpriteFont> font, List<Texture2D> gui, Texture2D groundTexture, Texture2D surfaceTexture, int maxX, int maxY)
		{
			// Four null slots let Icon[0..3] be assigned by index later; DisplayUI draws all four,
			// so each must be set before the HUD is shown.
			for (int i = 0; i < 4; i++)
			{
				Icon.Add(null);
			}
			AlphaShader = AShader;
			BWShader = BShader;
			Height = graphics.PreferredBackBufferHeight;
			Width = graphics.PreferredBackBufferWidth;
			// Equals 5*Width/1366, so 5 at 1366 px wide and 2.5 at 683; UpdateCamera multiplies it
			// by 8 to clamp the camera.
			ToSeeX = 5 / (1366 / ((float)Width));
			ToSeeY = 3.5f / (768 / ((float)Height));
			GroundTexture = groundTexture;
			SurfaceTexture = surfaceTexture;
			GUI = gui;
			// Integer division rounds down, so one extra tile covers the remainder: 1366 px over a
			// 256 px strip gives 5+1 = 6 tiles.
			BackRepeating = Width / gui[2].Width + 1;
			Font = font;
			SpriteBatch = new SpriteBatch(graphics.GraphicsDevice);
			Ground = ground;
			GroundTransforms = new Matrix[Ground.Bones.Count];
			Ground.CopyAbsoluteBoneTransformsTo(GroundTransforms);
			Aspect = aspect;
			Graphics = graphics;
			Projection = Matrix.CreatePerspectiveFieldOfView(
					MathHelper.ToRadians(45.0f), Aspect, 1.0f, 100.0f);
		}
		/// <summary>
		/// Aspect, the view extents, Projection and BackRepeating are recomputed for the new
		/// size.
		/// </summary>
		public void ChangeResolution(int width, int height)
		{
			Width = width;
			Height = height;
			Aspect = (float)Width/(float)Height;
			ToSeeX = 5 / (1366 / ((float)Width));
			ToSeeY = 3.5f / (768 / ((float)Height));
			BackRepeating = Width / GUI[2].Width + 1;
			Projection = Matrix.CreatePerspectiveFieldOfView(
					MathHelper.ToRadians(45.0f), Aspect, 1.0f, 100.0f);
		}
		/// <summary>
		/// Leaves opaque blending, depth testing on, counter-clockwise culling and a wrapping
		/// sampler on sampler 0, the states that 3D mesh drawing needs after SpriteBatch has
		/// changed them.
		/// </summary>
		public void To3DReady()
		{
			Graphics.GraphicsDevice.
				DepthStencilState = DepthStencilState.None;
			Graphics.GraphicsDevice.
				RasterizerState = RasterizerState.CullCounterClockwise;
			Graphics.GraphicsDevice.
				SamplerStates[0] = SamplerState.LinearClamp;
			Graphics.GraphicsDevice.
				BlendState = BlendState.Opaque;
			Graphics.GraphicsDevice.
				DepthStencilState = DepthStencilState.Default;
			Graphics.GraphicsDevice.
				SamplerStates[0] = SamplerState.LinearWrap;
		}
		public void UpdateCamera(int Camera, Vector3 position, float Rotation, float Y)
		{
			Vector3 posik = position;
			// Z is dropped, so the camera follows only the target's X and Y.
			posik.Z = 0;
			switch (Camera)
			{
				// Mode 0 is a height-adjustable overhead view: a larger Y lowers the eye by Y,
				// tilts the target by Y/4 and widens the horizontal clamp by Y/3.
				case 0:
					if (Y < 0)
						Y = 0;
					// At 1366 px wide and Y=0 the lowest allowed X is 5*8-8 = 32; the upper limit
					// is (MaxX-5)*8.
					if (posik.X < ToSeeX * 8 - 8 - Y / 3)
						posik.X = ToSeeX * 8 - 8 - Y / 3;
					if (posik.Y < ToSeeY * 8 - 16 - Y / 6)
						posik.Y = ToSeeY * 8 - 16 - Y / 6;
					if (posik.Y > (MaxY - ToSeeY) * 8)
						posik.Y = (MaxY - ToSeeY) * 8;
					if (posik.X > (MaxX - ToSeeX) * 8 + Y / 3)
						posik.X = (MaxX - ToSeeX) * 8 + Y / 3;

					View = Matrix.CreateLookAt(posik + new Vector3(0, -19 - Y / 8, 68 - Y),
								posik + new Vector3(0, 0 + Y / 4, 0), Vector3.Up);
					break;
				// Mode 1 places the eye 20 units behind the facing direction and 15 up, aims 10
				// units ahead and uses the facing direction as up; other modes leave View
				// unchanged.
				case 1:
					View = Matrix.CreateLookAt(posik + new Vector3((float)System.Math.Sin(Rotation) * -20,
							(float)System.Math.Cos(Rotation) * 20, 15),
							posik + new Vector3((float)System.Math.Sin(Rotation) * 10,
							(float)System.Math.Cos(Rotation) * -10, 0),
							new Vector3((float)System.Math.Sin(Rotation), -(float)System.Math.Cos(Rotation), 0));
					break;
			}
		}
		public void DisplayUI(int HP, int MaxHP, int Combo, int[] Cooldown, int[] TotalCooldown, GameTime GameTime, int RecentyHit, List<Keys> Controls)
		{
			SpriteBatch.Begin();
			for (int i = 0; i < BackRepeating; i++)
			{
				SpriteBatch.Draw(GUI[2], new Vector2(GUI[2].Width*i, Height - GUI[2].Height), Color.White);
			}
			SpriteBatch.Draw(GUI[3], new Vector2(30, Height - 65), Color.White);
			// Bar width is 170*HP/MaxHP px; the colour runs from (0.5,0,0.1) at zero HP to
			// (0,0.5,0.1) at full HP.
			SpriteBatch.Draw(GUI[4], new Rectangle(34, Height - 61, (int)((float)(170*HP) / ((float)MaxHP))
				, 46), new Color((1-(float)HP/(float)MaxHP)*0.5f, (float)HP / (float)MaxHP*0.5f, 0.1f));
			// The black copy 2 px down-right acts as a drop shadow for the text drawn next.
			SpriteBatch.DrawString(Font[0], HP.ToString() + "/" + MaxHP.ToString(), new Vector2(67, Height - 55), Color.Black);
			SpriteBatch.DrawString(Font[0], HP.ToString() + "/" + MaxHP.ToString(), new Vector2(65, Height - 57), Color.Wheat);
			if ((float)HP / (float)MaxHP <= 0.25f)
				SpriteBatch.Draw(GUI[11], new Rectangle(0, 0, Width, Height-75), Color.White * (float)System.Math.Cos((GameTime.TotalGameTime.Milliseconds * 20 / 20000f - .5f) * System.Math.PI));
			if (RecentyHit > 0)
				SpriteBatch.Draw(GUI[12], new Rectangle(0, 0, Width, Height - 75), Color.White * (float)System.Math.Cos((60f - RecentyHit) / 60 * System.Math.PI / 2));
			SpriteBatch.Draw(GUI[7], new Vector2(Width*0.25f+77, Height - 60), Color.White);
			Graphics.GraphicsDevice.BlendState = BlendState.Additive;
			if (Combo == 3)
			{
				SpriteBatch.
				Draw(GUI[15], new Vector2(Width * 0.25f + 77 + 40, Height - 25),
					null, Color.White, GameTime.TotalGameTime.Milliseconds/2, new Vector2(90, 90), 1, 0, 0);

				SpriteBatch.
				Draw(GUI[15], new Vector2(Width * 0.25f + 77 + 116, Height - 35),
					null, Color.White, GameTime.TotalGameTime.Milliseconds / 2, new Vector2(90, 90), 1, 0, 0);

				SpriteBatch.
				Draw(GUI[15], new Vector2(Width * 0.25f + 77 + 160, Height - 25),
					null, Color.White, GameTime.TotalGameTime.Milliseconds / 2, new Vector2(90, 90), 1, 0, 0);
			}
			Graphics.GraphicsDevice.BlendState = BlendState.Opaque;
			if (Combo >= 1)
				SpriteBatch.Draw(GUI[8], new Vector2(Width * 0.25f + 77, Height - 60), Color.White);
			if (Combo >= 2)
				SpriteBatch.Draw(GUI[9], new Vector2(Width * 0.25f + 77 + 66, Height - 60), Color.White);
			if (Combo >= 3)
				SpriteBatch.Draw(GUI[10], new Vector2(Width * 0.25f + 77 + 131, Height - 60), Color.White);
			SpriteBatch.End();
			// Immediate mode sends each sprite at once through BWShader, drawing the four icons as
			// the base layer for the masked pass.
			SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, BWShader);
			for (int i = 0; i < 4; i++)
			{
				SpriteBatch.Draw(Icon[i], new Vector2(Width * 0.28f + 257 + i * 80, Height - 68), Color.White);
			}
			SpriteBatch.End();
			SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, AlphaShader);
			AlphaShader.Parameters["MaskTexture"].SetValue(IconAlpha);
			for (int i = 0; i < 4; i++)
			{

				// In Immediate mode each Draw uses the parameters set just before it, so every
				// icon gets its own Cooldown/TotalCooldown fraction.
				AlphaShader.Parameters["CDAmount"].SetValue((float)Cooldown[i] / (float)TotalCooldown[i]);
				SpriteBatch.Draw(Icon[i], new Vector2(Width * 0.28f + 257 + i * 80, Height - 68), Color.White);
				SpriteBatch.Draw(GUI[14], new Vector2(Width * 0.28f + 257 + i * 80, Height - 68), Color.White);
			}
			SpriteBatch.End();
			SpriteBatch.Begin();
			for (int i = 0; i < 4; i++)
			{
				SpriteBatch.Draw(GUI[13], new Vector2(Width * 0.28f + 251 + i * 80, Height - 74), Color.White);
				// Skill key labels come from Controls[5..8], so Controls needs at least nine
				// entries.
				SpriteBatch.DrawString(Font[1], Controls[i+5].ToString(), new Vector2(Width * 0.28f + 281 + i * 80, Height - 27), Color.White);
				Help = 0;
				// Cooldown frames become seconds at 60 per second, rounded to one decimal: 30
				// frames gives 0.5.
				CD = (Cooldown[i] / 60f);
				CD = (float)Math.Round(CD, 1);
				CDString = CD.ToString();
				if (CD < 1)
				{
					// A leading zero is cut ("0.5" becomes ".5") and the text is moved 10 px
					// right; a zero cooldown gives "0" and so draws empty.
					CDString = CDString.Remove(0, 1); Help = 10;
				}
				else if (CD >= 10 && CDString.Length >= 4)
					CDString = CDString.Remove(2, 2);
				SpriteBatch.DrawString(Font[2], CDString, new Vector2(Width * 0.28f + 259 + Help + i * 80, Height - 62), Color.Black);
				SpriteBatch.DrawString(Font[2], CDString, new Vector2(Width * 0.28f + 257 + Help + i * 80, Height - 64), Color.White);
			}
			SpriteBatch.End();
		}

		public void DisplayGround()
		{
			// Covers tile indices -2 to MaxX/4+1 and -2 to MaxY/4+1, two tiles beyond the map on
			// each side.
			for(int x = -2; x < MaxX/4+2; x++)
			{
				for(int y = -2; y < MaxY/4+2; y++)
				{
					foreach (ModelMesh mesh in Ground.Meshes)
					{
						float scaler = 4.059f * 4 + 0.12f;
						// The offset is applied before the scale of 4, so tiles end up 16.356*4 ≈
						// 65.4 units apart, then rotated 90° about X.
						Matrix world = GroundTransforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(new Vector3(6 + x * scaler, 0, -6 - y * scaler))*Matrix.CreateScale(4) * Matrix.CreateRotationX(MathHelper.PiOver2);
						foreach (BasicEffect effect in mesh.Effects)
						{
							effect.EnableDefaultLighting();
							effect.LightingEnabled = true;
							effect.SpecularColor = new Vector3(0, 0, 0);
							effect.SpecularPower = 0;
							effect.World = world;
							effect.Texture = GroundTexture;
							// Uses the View left by the last UpdateCamera call, so the camera must
							// be updated first.
							effect.View = View;
							effect.Projection = Projection;
						}
						mesh.Draw();
					}
				}
			}
		}
		public void DisplayText(string Label, Vector3 Position, int Step, int Direction, int Speed, Color Color, int FontNum, Vector2 Offset)
		{
			Matrix worldMatrix = Matrix.CreateTranslation(
				Position);
			Position = Graphics.GraphicsDevice.Viewport.
					Project(Vector3.Zero, Projection, View, worldMatrix);
			SpriteBatch.Begin();
			// The label drifts sideways by sqrt(Step*10)*Direction and rises Step*0.65*Speed:
			// Step=10, Speed=1 gives 10 px and 6.5 px; Offset moves it in 2 px columns and 24 px
			// rows.
			SpriteBatch.DrawString(Font[FontNum], Label, new Vector2(Position.X - (float)Math.Sqrt(Step * 10) * Direction + 2 + Offset.X * 2, Position.Y - 18 - Step*0.65f*Speed + Offset.Y*24), Color.Black);
			SpriteBatch.DrawString(Font[FontNum], Label, new Vector2(Position.X - (float)Math.Sqrt(Step * 10) * Direction + Offset.X * 2, Position.Y - 20 - Step * 0.65f*Speed + Offset.Y*24), Color);
			SpriteBatch.End();
		}
		/// <summary>
		/// Only passes the current View and Projection to both systems; they are drawn elsewhere.
		/// </summary>
		public void DisplayParticle(ParticleSystem fireParticles, ParticleSystem smokePlumeParticles)
		{
			fireParticles.SetCamera(View, Projection);
            smokePlumeParticles.SetCamera(View, Projection);
		}
		public void Display(Model Model, SkinnedModel.AnimationPlayer AnimationPlayer, Vector3 Position, Vector3 Rotation, float Scale = 1f, int HP = -1, int MaxHP = -1)
		{
			Matrix[] bones = AnimationPlayer.GetSkinTransforms();
			foreach (ModelMesh mesh in Model.Meshes)
			{
				// Each mesh's animated bone transform is scaled, rotated about X, then Y, then Z,
				// and finally moved to Position.
				Matrix world = bones[mesh.ParentBone.Index]*Matrix.CreateScale(Scale)*Matrix.CreateRotationX(Rotation.X) * Matrix.CreateRotationY(Rotation.Y) * Matrix.CreateRotationZ(Rotation.Z) * Matrix.CreateTranslation(Position);
				foreach (SkinnedEffect effect in mesh.Effects)
				{
					effect.SetBoneTransforms(bones);
					effect.View = View;
					effect.World = world;
					effect.Projection = Projection;
					effect.EnableDefaultLighting();
					effect.SpecularColor = new Vector3(0.15f, 0.15f, 0.15f);
					effect.SpecularPower = 500;
				}
				mesh.Draw();
				// The health bar is drawn once, after the last mesh, above its projected origin; HP of
				// -1 (the default) or 0 hides it.
				if (HP > 0 && mesh == Model.Meshes[Model.Meshes.Count - 1])
				{
					SpriteBatch.Begin();
					Vector3 pos = Graphics.GraphicsDevice.Viewport.
					Project(Vector3.Zero, Projection, View, world);
					// The 82×4 background sits 1 px outside the 80×2 fill, whose width is
					// 80*HP/MaxHP and whose colour goes from red to green as HP rises.
					SpriteBatch.Draw(GUI[1], new Rectangle((int)pos.X - 21, (int)pos.Y - 41, 82, 4), Color.White);
					SpriteBatch.Draw(GUI[0], new Rectangle((int)pos.X - 20, (int)pos.Y - 40, (int)((float)HP/(float)MaxHP*80f), 2), new Color(1 - (float)HP / (float)MaxHP, (float)HP / (float)MaxHP, 0));
					SpriteBatch.End();
					// Restores 3D device states after the sprite batch so later meshes draw with
					// depth and opaque blending.
					To3DReady();
				}
			}
		}
	}
}
