/*
 * Configures a smoke-texture particle system for up to 1000 particles, with a three-second
 * duration and randomness 1.5. Start speeds are small, spin runs between −4 and 4, and sizes grow
 * from 1 to 3 at the start to 4 to 11 at the end; no blend state is set here.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
namespace IW
{
    class ProjectileTrailParticleSystem : ParticleSystem
    {
        /// <summary>
        /// Constructs a new projectile trail particle system.
        /// </summary>
        public ProjectileTrailParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "smoke";
            settings.MaxParticles = 1000;
            settings.Duration = TimeSpan.FromSeconds(3);
            settings.DurationRandomness = 1.5f;
            settings.EmitterVelocitySensitivity = 0.1f;
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 1;
            settings.MinVerticalVelocity = -1;
            settings.MaxVerticalVelocity = 1;
            // Colours span an opaque blue-grey (64, 96, 128, 255) and a half-transparent white
            // with alpha 128.
            settings.MinColor = new Color(64, 96, 128, 255);
            settings.MaxColor = new Color(255, 255, 255, 128);
            settings.MinRotateSpeed = -4;
            settings.MaxRotateSpeed = 4;
            settings.MinStartSize = 1;
            settings.MaxStartSize = 3;
            settings.MinEndSize = 4;
            settings.MaxEndSize = 11;
        }
    }
}
