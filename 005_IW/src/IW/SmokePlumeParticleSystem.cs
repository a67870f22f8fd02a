/*
 * Configures a slow smoke particle system: up to 60 particles using the smokey texture, lasting
 * two seconds, spinning between −1 and 1, and growing from 4 to 7 at the start to between 18 and
 * 25 at the end.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;


namespace IW
{
    class SmokePlumeParticleSystem : ParticleSystem
    {
        /// <summary>
        /// Constructs a new smoke plume particle system.
        /// </summary>
        public SmokePlumeParticleSystem(Game game, ContentManager content)
            : base(game, content)
		{ }
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "smokey";

            settings.MaxParticles = 60;

            settings.Duration = TimeSpan.FromSeconds(2);

            
            // All start velocities are zero, so the Gravity vector below is the only motion these
            // settings give; its X part, 0.3, is three times its Y part.
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 0;

            // Set gravity upside down, so the smoke will float upward.
            settings.Gravity = new Vector3(0.3f, 0.1f, 0);

            settings.EndVelocity = 0.75f;

            // Rotate the particles.
            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 4;
            settings.MaxStartSize = 7;

            settings.MinEndSize = 18;
            settings.MaxEndSize = 25;
        }

    }
}
