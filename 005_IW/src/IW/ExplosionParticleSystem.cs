/*
 * Configures explosion particles: up to 100 at a time using the explosion texture, with a
 * two-second duration and randomness 1. Horizontal speeds run 20 to 30 and vertical speeds −20 to
 * 20, with end velocity 0. Colours range from dark grey to grey, spin runs between −1 and 1, and
 * sizes grow from 7 to between 70 and 140.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
namespace IW
{
    class ExplosionParticleSystem : ParticleSystem
    {
        /// <summary>
        /// Constructs a new explosion particle system.
        /// </summary>
        public ExplosionParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "explosion";
            settings.MaxParticles = 100;
            settings.Duration = TimeSpan.FromSeconds(2);
            settings.DurationRandomness = 1;
            settings.MinHorizontalVelocity = 20;
            settings.MaxHorizontalVelocity = 30;
            settings.MinVerticalVelocity = -20;
            settings.MaxVerticalVelocity = 20;
            settings.EndVelocity = 0;
            settings.MinColor = Color.DarkGray;
            settings.MaxColor = Color.Gray;
            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;
            settings.MinStartSize = 7;
            settings.MaxStartSize = 7;
            settings.MinEndSize = 70;
            settings.MaxEndSize = 140;
            // Additive blending adds each particle's colour to what is behind it, so overlapping
            // grey particles brighten.
            settings.BlendState = BlendState.Additive;
        }
    }
}
