/*
 * Flies at a fixed speed along its firing direction for up to four seconds, drawn in its owner's
 * colour. Because its damage radius is positive, the base Projectile deals no hit damage. When it
 * dies, by impact or by timeout, each active ship other than the owner that lies within 60 plus
 * its own radius takes 60 damage.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DalvaVo
{
    /// <summary>
    /// A rocket: slower than a laser, but it blows up where it hits.
    /// </summary>
    public class RocketProjectile : Projectile
    {
        const float initialSpeed = 420;

        static Texture2D texture;

        /// <summary>
        /// Constructor requires the owning ship and the firing direction
        /// </summary>
        public RocketProjectile(Ship owner, Vector2 direction)
            : base(owner, direction)
        {
            // The speed scales the direction, so a unit direction gives 420 units a second and a
            // longer one goes faster.
            velocity = initialSpeed * direction;
            radius = 6;
            mass = .5f;
            duration = 4;
            damageAmount = 60;
            damageRadius = 60;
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
            texture = contentManager.Load<Texture2D>("Textures/rocket");
        }

        /// <summary>
        /// Unload content
        /// </summary>
        public static void UnloadContent()
        {
            texture = null;
        }

        /// <summary>
        /// Draw
        /// </summary>
        public override void Draw(float elapsedTime, SpriteBatch spriteBatch)
        {
            base.Draw(elapsedTime, spriteBatch, texture, null, this.owner.Color);

            // Asks for the trail effect on every draw, passing the per-frame flag that WorldRules
            // keeps for it.
            TriggerPooledEffect(WorldRules.RocketVFX, ref WorldRules.RocketVFXFiredThisFrame);
        }

        public override void Die(GameplayObject source, bool cleanupOnly)
        {
            // The sound and the blast effect play only for a live rocket dying for real, not for
            // cleanup.
            if (active == true && !cleanupOnly)
            {
                AudioManager.PlaySoundEffect("explosion_large", this.Position);

                TriggerPooledEffect(WorldRules.RocketExplosionVFX, ref WorldRules.RocketExplosionVFXFiredThisFrame);
            }
            base.Die(source, cleanupOnly);
        }
    }
}
