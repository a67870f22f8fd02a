/*
 * Sets up the explosion-smoke particle system by filling in the settings that its ParticleSystem
 * base asks for.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace IW
{
    class ExplosionSmokeParticleSystem : ParticleSystem
    {
        public ExplosionSmokeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        /// <summary>
        /// Dark smoke left behind by an explosion: it spreads fast, slows down, rises and grows.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "smoke";
            settings.MaxParticles = 200;
            settings.Duration = TimeSpan.FromSeconds(4);
            // Horizontal speeds run from 0 to 50 and vertical speeds from -10 to 50, so some puffs
            // start moving slightly downward.
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 50;
            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = 50;
            settings.Gravity = new Vector3(0, -20, 0);
            settings.EndVelocity = 0;
            settings.MinColor = Color.LightGray;
            settings.MaxColor = Color.White;
            settings.MinRotateSpeed = -2;
            settings.MaxRotateSpeed = 2;
            // The start size is fixed at 7 (min equals max), while the end size ranges from 70 to
            // 140, so each puff grows ten to twenty times.
            settings.MinStartSize = 7;
            settings.MaxStartSize = 7;
            settings.MinEndSize = 70;
            settings.MaxEndSize = 140;
        }
    }
}
