using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DalvaVo
{
    /// <summary>
    /// A bullet. Limited range, but kinda fast.
    /// </summary>
    public class LaserProjectile : Projectile
    {
        /// <summary>
        /// Only the first seven entries are loaded, one for each slot of texture.
        /// </summary>
        public static readonly string[] laserGraphics = { 
			"Textures/laser0",
			"Textures/laser1",
			"Textures/laser2",
			"Textures/laser3",
			"Textures/laser4",
			"Textures/laser5", 
			"Textures/laser6",
			"Textures/laser6"
		};
		const float initialSpeed = 640;
		const float baseMass = .2f;

		static Texture2D[] texture = new Texture2D[7];

        /// <summary>
        /// Constructor requires the owning ship and the firing direction
        /// </summary>
        public LaserProjectile(Ship owner, Vector2 direction)
            : base(owner, direction)
        {
            velocity = initialSpeed * direction;
            radius = 4;

			// Mass carries the bauble count at firing time, 0.1 per bauble, so Draw can read it
			// back to pick a texture. Example: 3 baubles give mass 0.5.
			mass = baseMass + owner.BaubleCount / 10f;
            duration = 5;
            // Damage rises by 3 per bauble above 2. Example: 2 baubles give 10, 5 give 19, 0 give
            // 4.
            damageAmount = 10f + (owner.BaubleCount - 2) * 3f;
            damageRadius = 0f;
            damageOwner = false;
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
			for ( int ii = 0; ii < texture.Length; ++ii )
			{
				texture[ii] = contentManager.Load<Texture2D>(laserGraphics[ii]);
			}
        }
        /// <summary>
        /// Unload content
        /// </summary>
        public static void UnloadContent()
        {
            for (int ii = 0; ii < texture.Length; ++ii)
            {
                texture[ii] = null;
            }
        }

		public override void Initialize()
		{
		    // Launch effects fire only while the projectile is not yet active.
		    if (active == false)
			{
				if ( WorldRules.ParticleEffectsEnabled )
				{
					// Advancing the per-frame counter makes the next trigger this frame use the
					// next effect slot, while the pool has one left.
					TriggerPooledEffect(WorldRules.LaserVFX, ref WorldRules.LaserVFXFiredThisFrame);
				}
			}
			base.Initialize();
		}

        /// <summary>
        /// Draw
        /// </summary>
        public override void Draw(float elapsedTime, SpriteBatch spriteBatch)
        {
			// Turns the mass back into the bauble count, truncated. Example: mass 0.5 gives index
			// 3. Negative results are clamped to the first texture.
			int index = (int)((this.mass - baseMass) * 10);
			if ( index < 0 ) index = 0;
            base.Draw( elapsedTime, spriteBatch, texture[index], null, (this.owner != null) ? Color.DarkGray : Color.Gray);
			base.Draw(elapsedTime, spriteBatch, texture[index], null, (this.owner != null) ? this.owner.Color : Color.White);

            // The trail goes on each frame, while the pool has an effect left this frame.
            if (WorldRules.IsOnScreen(Position) && WorldRules.LaserVFXFiredThisFrame < WorldRules.LaserVFX.Length)
            {
                WorldRules.LaserVFX[WorldRules.LaserVFXFiredThisFrame].Trigger(Position, Owner.Color, (float)Math.Atan2(Velocity.Y, Velocity.X), 20f + (Owner.BaubleCount + 1) * 5f);
                WorldRules.LaserVFXFiredThisFrame++;
            }
        }
		
		public override void Die(GameplayObject source, bool cleanupOnly)
		{
			// Only an active projectile triggers the hit effect, whether or not this is cleanup.
			if ( active == true )
			{
				TriggerPooledEffect(WorldRules.LaserExplosionVFX, ref WorldRules.LaserExplosionVFXFiredThisFrame);
			}
			base.Die(source,cleanupOnly);
		}
    }
}
