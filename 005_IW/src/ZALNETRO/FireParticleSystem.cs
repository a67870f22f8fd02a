using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using IW;

namespace ZALNETRO
{
    #region Fire Particle System

    /// <summary>
    /// Custom particle system for creating a flame effect.
    /// </summary>
    class FireParticleSystem : ParticleSystem
    {
        public FireParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }


        /// <summary>
        /// Set the properties that control what the flame particles look like.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            // The texture is blood although the class describes flames.
            settings.TextureName = "Pics\\Particles\\blood";

            // Upper limit on live particles; emission beyond it is dropped by the base system.
            settings.MaxParticles = 2400;

            settings.Duration = TimeSpan.FromSeconds(1.5);

            // Lifetimes vary randomly between the base Duration and twice it.
            settings.DurationRandomness = 1;

            settings.MinHorizontalVelocity = 0.0f;
            settings.MaxHorizontalVelocity = 2.0f;

            settings.MinVerticalVelocity = -1.0f;
            settings.MaxVerticalVelocity = 1.0f;

            // Set gravity upside down, so the flames will 'fall' upward.
            settings.Gravity = new Vector3(0, 0.5f, 0);
            

            // Alpha between 10 and 40 out of 255 keeps each particle faint, so the spray builds up
            // where particles overlap.
            settings.MinColor = new Color(255, 255, 255, 10);
            settings.MaxColor = new Color(255, 255, 255, 40);

            settings.MinStartSize = 2;
            settings.MaxStartSize = 3;

            settings.MinEndSize = 5;
            settings.MaxEndSize = 6;

            // NonPremultiplied because the colours carry straight alpha, not premultiplied values.
            settings.BlendState = BlendState.NonPremultiplied;
        }
    }

    #endregion
}
