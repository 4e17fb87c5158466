/*
 * A rocket launcher for a ship. Making it records the weapon index and flashes the power-up
 * effect, and each shot drains baubles before adding one initialized rocket to the ship's
 * projectiles.
 */
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// A primary weapon that fires rockets
    /// </summary>
    public class RocketWeapon : Weapon
    {
        const int projectiles_fired = 1;
        public RocketWeapon(Ship owner)
            : base(owner)
        {
            owner.WeaponIndex = (int)WeaponID.Rocket;
            owner.TriggerPFX(owner.Position, 0);
            fireDelay = .5f;
            if (owner.IsArtificial) fireDelay = .7f;
            fireSoundEffect = "fire_rocket";
        }

        protected override void CreateProjectiles(Vector2 direction)
        {
            // The cost grows with the count plus one, so holding 3 baubles costs 4 times
            // rocketEnergyDepletion. The next step floors the result at zero.
            owner.BaubleCount -= WorldRules.rocketEnergyDepletion * (owner.BaubleCount + 1) * projectiles_fired;
            if (owner.BaubleCount < 0) owner.BaubleCount = 0;
            RocketProjectile new_projectile = new RocketProjectile(owner, direction);
            new_projectile.Initialize();
            owner.Projectiles.Add(new_projectile);
        }
    }
}
