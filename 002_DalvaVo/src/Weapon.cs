using System;
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// A ship's gun. Fire creates the weapon's projectiles at most once per fireDelay and plays
    /// its sound; each weapon pays its energy cost from the owner's bauble count as it fires.
    /// </summary>
    public abstract class Weapon
    {
        /// <summary>
        /// The primary weapons, numbered as World.PowerupIndex and WorldRules.weaponTextures.
        /// </summary>
        public enum WeaponID
        {
            Laser,
            TwoWayLaser,
            ThreeWayLaser,
            DoubleLaser,
            TripleLaser,
            Rocket,
            Ghost,
            TurboBoost
        }

        protected Ship owner;
        protected float fireDelay;
        protected string fireSoundEffect;

        float timeToNextFire = 0f;

        protected Weapon(Ship owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            this.owner = owner;
        }

        public void Update(float elapsedTime)
        {
            if (timeToNextFire > 0f)
            {
                timeToNextFire -= elapsedTime;
            }
        }

        /// <summary>
        /// Fires in the given unit direction unless the weapon is still reloading.
        /// </summary>
        public void Fire(Vector2 direction)
        {
            if (timeToNextFire > 0f)
            {
                return;
            }
            timeToNextFire = fireDelay;
            CreateProjectiles(direction);
            if (!String.IsNullOrEmpty(fireSoundEffect))
            {
                AudioManager.PlaySoundEffect(fireSoundEffect, owner.Position);
            }
        }

        protected abstract void CreateProjectiles(Vector2 direction);
    }
}
