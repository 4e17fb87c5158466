using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DalvaVo
{
    /// <summary>
    /// A mine that stays where it is laid until a ship runs into it, its owner detonates it or
    /// its time runs out.
    /// </summary>
    public class MineProjectile : Projectile
    {
        const float rotationRadiansPerSecond = 1f;

        static Texture2D texture;

        /// <summary>
        /// Constructor requires the owning ship and the firing direction
        /// </summary>
        public MineProjectile(Ship owner, Vector2 direction)
            : base(owner, direction)
        {
            velocity = Vector2.Zero;
            radius = 8;
            mass = 5;
            duration = 15;
            damageAmount = 100;
            damageRadius = 100;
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
            texture = contentManager.Load<Texture2D>("Textures/mine");
        }

        /// <summary>
        /// Unload content
        /// </summary>
        public static void UnloadContent()
        {
            texture = null;
        }

        /// <summary>
        /// Only a ship sets the mine off; anything else passes over it.
        /// </summary>
        public override bool Touch(GameplayObject target)
        {
            return (target is Ship) ? base.Touch(target) : false;
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
            rotation += elapsedTime * rotationRadiansPerSecond;
        }

        /// <summary>
        /// Draw
        /// </summary>
        public override void Draw(float elapsedTime, SpriteBatch spriteBatch)
        {
            base.Draw(elapsedTime, spriteBatch, texture, null, this.owner.Color);
        }

        public override void Die(GameplayObject source, bool cleanupOnly)
        {
            if (active == true && !cleanupOnly)
            {
                AudioManager.PlaySoundEffect("explosion_large", this.Position);

                TriggerPooledEffect(WorldRules.MineExplosionVFX, ref WorldRules.MineExplosionVFXFiredThisFrame);
            }
            base.Die(source, cleanupOnly);
        }
    }
}
