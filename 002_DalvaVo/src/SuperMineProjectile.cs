/*
 * A heavy, slow mine that drifts from where it was placed, wobbles and pulses faster as it ages,
 * and plays a large explosion when it dies for real. Update advances the timers that Draw reads.
 * Its 200 damage spreads over a 180-unit radius, and damageOwner is set, unlike the laser bolts.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DalvaVo
{
    /// <summary>
    /// A slow, heavy mine with a large blast radius.
    /// </summary>
    public class SuperMineProjectile : Projectile
    {
		const float initialSpeed = 64;
		const float dragPerSecond = .9f;
		const float rotationRadiansPerSecond = 1f;

		static Texture2D texture;

		/// <summary>
		/// Seconds since creation. The wobble and pulse are computed from it.
		/// </summary>
		float runningTime = 0;
		/// <summary>
		/// Extra rotation, within ±0.4 radians, that the two layers add and subtract around the
		/// steady spin.
		/// </summary>
		float rotate = 0;
		/// <summary>
		/// Scale offset, within ±0.1, that shrinks the outer layer while it grows the inner one.
		/// </summary>
		float pulsing = 0;

        /// <summary>
        /// Constructor requires the owning ship and the firing direction
        /// </summary>
        public SuperMineProjectile(Ship owner, Vector2 direction)
            : base(owner, direction)
        {
            velocity = initialSpeed * direction;
            radius = 10;
			mass = 7;
            duration = 15;
            damageAmount = 200;
            damageOwner = true;
            damageRadius = 180;
        }

        /// <summary>
        /// Load content
        /// </summary>
        public static void LoadContent(ContentManager contentManager)
        {
            if (contentManager == null)
            {
                throw new ArgumentNullException("contentManager");
            }
            texture = contentManager.Load<Texture2D>("Textures/mine");
        }
        /// <summary>
        /// Unload content
        /// </summary>
        public static void UnloadContent()
        {
            texture = null;
        }

		public override void Update(float elapsedTime)
		{
			base.Update (elapsedTime);
			runningTime += elapsedTime;
			// Velocity drops by 0.9 × elapsedTime of itself each update. At 60 updates a second
			// that is a factor of 0.985 per frame, about 0.40 after one second, so a launch speed
			// of 64 falls to roughly 26.
			velocity -= velocity * (elapsedTime * dragPerSecond);
			rotation += elapsedTime * rotationRadiansPerSecond;
			// t is runningTime² / 2, so the wobble speeds up over time: t is 0.5 at 1 second and 8
			// at 4 seconds.
			double t = runningTime * 3 * runningTime / 6;
			rotate = (float)Math.Sin(2 * t) * .4f;
			pulsing = (float)Math.Sin(6 * t) * .1f;
		}

        /// <summary>
        /// Draw
        /// </summary>
        public override void Draw(float elapsedTime, SpriteBatch spriteBatch)
        {
			// An outer white layer at scale 1 - pulsing and an inner layer in the owner's colour
			// at 0.5 + pulsing, rotated by opposite wobble offsets around the shared spin.
			base.DrawFixedRotationScaled(elapsedTime, spriteBatch, texture, null, rotate + rotation, 1f - pulsing, Color.White);
			base.DrawFixedRotationScaled(elapsedTime, spriteBatch, texture, null, -rotate + rotation, .5f + pulsing, this.owner.Color);
        }

        public override void Die(GameplayObject source, bool cleanupOnly)
        {
            if (active == true)
            {
                // A cleanup-only death skips the sound and effect but still reaches base.Die.
                if (!cleanupOnly)
                {
					AudioManager.PlaySoundEffect("explosion_large",this.Position);

		            if (WorldRules.IsOnScreen(Position))
		            {
                        WorldRules.SuperMineExplosionVFX[WorldRules.SuperMineExplosionVFXFiredThisFrame].Trigger(Position, Owner.Color, Vector2.Zero);
                        // Advancing the per-frame counter makes the next super-mine explosion this
                        // frame use the next effect slot.
                        WorldRules.SuperMineExplosionVFXFiredThisFrame++;
		            }
				}
            }
            base.Die(source, cleanupOnly);
        }
    }
}
