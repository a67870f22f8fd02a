/*
 * Simulates and draws a fixed-size pool of particles on the CPU. In Initialize a subclass fills
 * the ParticleSettings once, and the particle, vertex and index arrays are sized from it;
 * LoadContent then loads the texture it names. AddParticle picks each new particle's values at
 * random between the settings' min and max values. Update ages and moves the live particles and
 * removes dead ones. Draw rebuilds one camera-facing quad per live particle from the view matrix
 * given to SetCamera and draws them all in one call; live particles are always the first count
 * entries of the array.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace IW
{
    /// <summary>
    /// What a particle system's particles look like and how they move. A subclass fills it in
    /// InitializeSettings. Horizontal velocity is spread over X and Z, vertical velocity is Y.
    /// </summary>
    public class ParticleSettings
    {
        /// <summary>
        /// Content name loaded in LoadContent, so InitializeSettings has to set it.
        /// </summary>
        public string TextureName = null;
        /// <summary>
        /// Size of the pool; particles added while it is full are dropped.
        /// </summary>
        public int MaxParticles = 100;
        public TimeSpan Duration = TimeSpan.FromSeconds(1);
        /// <summary>
        /// A particle lives between Duration and Duration * (1 + DurationRandomness).
        /// </summary>
        public float DurationRandomness = 0;
        /// <summary>
        /// Share of the velocity given to AddParticle that the particle keeps.
        /// </summary>
        public float EmitterVelocitySensitivity = 1;
        /// <summary>
        /// The horizontal speed is picked in this range and pointed in a random direction in the XZ
        /// plane.
        /// </summary>
        public float MinHorizontalVelocity = 0;
        public float MaxHorizontalVelocity = 0;
        public float MinVerticalVelocity = 0;
        public float MaxVerticalVelocity = 0;
        /// <summary>
        /// Added to the velocity after being scaled by the particle's age, so its pull grows over
        /// the particle's life.
        /// </summary>
        public Vector3 Gravity = Vector3.Zero;
        /// <summary>
        /// Share of its starting speed that a particle still has at the end of its life.
        /// </summary>
        public float EndVelocity = 1;
        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;
        public float MinRotateSpeed = 0;
        public float MaxRotateSpeed = 0;
        public float MinStartSize = 1;
        public float MaxStartSize = 1;
        public float MinEndSize = 1;
        public float MaxEndSize = 1;
        /// <summary>
        /// Set on the device only for the particle draw; Draw then resets the device to
        /// BlendState.Opaque.
        /// </summary>
        public BlendState BlendState = BlendState.NonPremultiplied;
    }

    /// <summary>
    /// A pool of textured particles drawn as camera-facing quads. Call SetCamera before the
    /// component draws; AddParticle starts one particle at a position.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        struct Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;
            public Color Color;
            public float RotateSpeed;
            public float StartSize;
            public float EndSize;
            public float Age;
            public float Lifetime;
        }

        readonly ParticleSettings settings = new ParticleSettings();
        readonly ContentManager content;
        readonly Random random = new Random();
        Particle[] particles;
        /// <summary>
        /// Number of live particles; they occupy particles[0] to particles[count - 1].
        /// </summary>
        int count;
        Texture2D texture;
        BasicEffect effect;
        /// <summary>
        /// Four vertices per pool slot, rewritten on every Draw, while the indices stay fixed after
        /// Initialize.
        /// </summary>
        VertexPositionColorTexture[] vertices;
        short[] indices;
        Matrix view = Matrix.Identity;
        Matrix projection = Matrix.Identity;

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            this.content = content;
        }

        /// <summary>
        /// Fills the settings of this kind of particle.
        /// </summary>
        protected abstract void InitializeSettings(ParticleSettings settings);

        public override void Initialize()
        {
            // The settings have to be filled first, because every array below is sized from
            // MaxParticles.
            InitializeSettings(settings);
            particles = new Particle[settings.MaxParticles];
            vertices = new VertexPositionColorTexture[settings.MaxParticles * 4];
            indices = new short[settings.MaxParticles * 6];
            // Quad i uses vertices 4i to 4i+3 as the triangles (0,1,2) and (0,2,3); for i = 2 that
            // gives 8,9,10 and 8,10,11. The indices are shorts, so 4 * MaxParticles has to stay
            // within 32767.
            for (int i = 0; i < settings.MaxParticles; i++)
            {
                indices[i * 6] = (short)(i * 4);
                indices[i * 6 + 1] = (short)(i * 4 + 1);
                indices[i * 6 + 2] = (short)(i * 4 + 2);
                indices[i * 6 + 3] = (short)(i * 4);
                indices[i * 6 + 4] = (short)(i * 4 + 2);
                indices[i * 6 + 5] = (short)(i * 4 + 3);
            }
            // A DrawableGameComponent's base Initialize calls LoadContent, so TextureName is
            // already set when the texture is loaded.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            texture = content.Load<Texture2D>(settings.TextureName);
            effect = new BasicEffect(GraphicsDevice);
            effect.TextureEnabled = true;
            effect.VertexColorEnabled = true;
            effect.Texture = texture;
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            // When the pool is full, the particle is silently dropped.
            if (count >= particles.Length)
                return;
            velocity *= settings.EmitterVelocitySensitivity;
            float horizontal = MathHelper.Lerp(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity, (float)random.NextDouble());
            double angle = random.NextDouble() * MathHelper.TwoPi;
            // For example, horizontal 2 and angle π/2 give X += 0 and Z += 2.
            velocity.X += horizontal * (float)Math.Cos(angle);
            velocity.Z += horizontal * (float)Math.Sin(angle);
            velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity, settings.MaxVerticalVelocity, (float)random.NextDouble());

            Particle particle;
            particle.Position = position;
            particle.Velocity = velocity;
            particle.Color = Color.Lerp(settings.MinColor, settings.MaxColor, (float)random.NextDouble());
            particle.RotateSpeed = MathHelper.Lerp(settings.MinRotateSpeed, settings.MaxRotateSpeed, (float)random.NextDouble());
            particle.StartSize = MathHelper.Lerp(settings.MinStartSize, settings.MaxStartSize, (float)random.NextDouble());
            particle.EndSize = MathHelper.Lerp(settings.MinEndSize, settings.MaxEndSize, (float)random.NextDouble());
            particle.Age = 0;
            // For example, Duration 2 s with DurationRandomness 0.5 gives a lifetime between 2 and
            // 3 seconds.
            particle.Lifetime = (float)settings.Duration.TotalSeconds * (1 + settings.DurationRandomness * (float)random.NextDouble());
            // Appending at count keeps the live particles contiguous.
            particles[count++] = particle;
        }

        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = 0; i < count; i++)
            {
                particles[i].Age += elapsed;
                if (particles[i].Age >= particles[i].Lifetime)
                {
                    // The last live particle takes the dead one's place.
                    particles[i--] = particles[--count];
                    // The i-- above makes the particle moved into this slot get processed at the
                    // same index in this frame.
                    continue;
                }
                float life = particles[i].Age / particles[i].Lifetime;
                // For example, EndVelocity 0.5 at half its life gives 0.75 of the starting
                // velocity.
                float speed = MathHelper.Lerp(1, settings.EndVelocity, life);
                particles[i].Position += (particles[i].Velocity * speed + settings.Gravity * particles[i].Age) * elapsed;
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (count == 0)
                return;
            // Inverting the view gives the camera's world matrix, whose Right and Up axes span the
            // screen plane, so quads built on them face the camera.
            Matrix camera = Matrix.Invert(view);
            Vector3 right = camera.Right;
            Vector3 up = camera.Up;
            for (int i = 0; i < count; i++)
            {
                Particle particle = particles[i];
                float life = particle.Age / particle.Lifetime;
                // Half the edge length, lerped from the start size to the end size; the rotation
                // angle grows linearly with age.
                float half = MathHelper.Lerp(particle.StartSize, particle.EndSize, life) / 2;
                float rotation = particle.RotateSpeed * particle.Age;
                // x and y are the camera's right and up axes turned by the rotation and scaled to
                // half the size, so the four corners are the position ± x ± y.
                Vector3 x = (right * (float)Math.Cos(rotation) + up * (float)Math.Sin(rotation)) * half;
                Vector3 y = (up * (float)Math.Cos(rotation) - right * (float)Math.Sin(rotation)) * half;
                // Fades in over the first tenth of its life and out towards the end.
                Color color = particle.Color * (Math.Min(1, life * 10) * (1 - life));
                // Corners run top-left, top-right, bottom-right, bottom-left, with texture
                // coordinates to match, in the winding the index table expects.
                vertices[i * 4] = new VertexPositionColorTexture(particle.Position - x + y, color, new Vector2(0, 0));
                vertices[i * 4 + 1] = new VertexPositionColorTexture(particle.Position + x + y, color, new Vector2(1, 0));
                vertices[i * 4 + 2] = new VertexPositionColorTexture(particle.Position + x - y, color, new Vector2(1, 1));
                vertices[i * 4 + 3] = new VertexPositionColorTexture(particle.Position - x - y, color, new Vector2(0, 1));
            }
            GraphicsDevice.BlendState = settings.BlendState;
            // DepthRead tests particles against the scene's depth without writing depth, so
            // overlapping particles don't hide one another.
            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            effect.World = Matrix.Identity;
            effect.View = view;
            effect.Projection = projection;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Only the first count quads are drawn: count * 4 vertices and count * 2
                // triangles.
                GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, count * 4, indices, 0, count * 2);
            }
            // Puts back the blend and depth states that the rest of the drawing expects.
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }
    }
}
