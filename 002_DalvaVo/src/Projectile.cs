using System;
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// Something a ship fires. It lives for its duration, hurts the first ship it hits, or, with
    /// a damage radius, every ship within that radius when it dies.
    /// </summary>
    public abstract class Projectile : GameplayObject
    {
        protected Ship owner;
        protected float damageAmount;
        protected float damageRadius;
        protected bool damageOwner;
        protected float duration;

        public Ship Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// Starts at the owner's position, turned to face the direction.
        /// </summary>
        protected Projectile(Ship owner, Vector2 direction)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            this.owner = owner;
            position = owner.Position;
            rotation = (float)Math.Atan2(direction.X, -direction.Y);
        }

        public override void Update(float elapsedTime)
        {
            duration -= elapsedTime;
            if (duration <= 0f)
            {
                Die(null, false);
            }
            base.Update(elapsedTime);
        }

        /// <summary>
        /// Passes through its owner, other projectiles and power-ups; ends on anything else.
        /// </summary>
        public override bool Touch(GameplayObject target)
        {
            if (active == false || target == owner || target is Projectile || target is PowerUp)
            {
                return false;
            }
            Ship ship = target as Ship;
            if (ship != null && damageRadius <= 0f)
            {
                ship.Damage(owner, damageAmount);
            }
            Die(target, false);
            return false;
        }

        public override void Die(GameplayObject source, bool cleanupOnly)
        {
            if (active == true && cleanupOnly == false && damageRadius > 0f)
            {
                for (int i = 0; i < CollisionManager.Collection.Count; i++)
                {
                    Ship ship = CollisionManager.Collection[i] as Ship;
                    if (ship != null && ship.Active && (ship != owner || damageOwner) &&
                        Vector2.Distance(ship.Position, position) < damageRadius + ship.Radius)
                    {
                        ship.Damage(owner, damageAmount);
                    }
                }
            }
            base.Die(source, cleanupOnly);
        }
    }
}
