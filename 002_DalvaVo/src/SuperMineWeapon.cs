/*
 * Launches a SuperMineProjectile just ahead of the ship every 2 seconds, charged at the mine
 * energy rate. The deploy cue plays only when the owning ship is local.
 */
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// A secondary weapon that spawns a stationary mine.
    /// </summary>
    public class SuperMineWeapon : Weapon
    {
		const int projectiles_fired = 1;
		const float mineSpawnDistance = 8f;

        public SuperMineWeapon(Ship owner)
            : base(owner)
        {
            fireDelay = 2f;
        }

        protected override void CreateProjectiles(Vector2 direction)
        {
			// Same pricing as MineWeapon: rate × (count + 1), clamped at zero.
			owner.BaubleCount -= WorldRules.mineEnergyDepletion * (owner.BaubleCount + 1) * projectiles_fired;
			if ( owner.BaubleCount < 0 ) owner.BaubleCount = 0;
            SuperMineProjectile new_projectile = new SuperMineProjectile(owner, direction);
            new_projectile.Initialize();
            owner.Projectiles.Add(new_projectile);
			// The mine's radius is fixed at 10, so for a unit direction and a ship of radius 20
			// the mine starts 20 + 10 + 8 = 38 units out.
			new_projectile.Position = owner.Position + direction * ( owner.Radius + new_projectile.Radius + mineSpawnDistance );
			if ( owner.IsLocal ) AudioManager.PlaySoundEffect("CD_SuperMineDeployed");
        }
    }
}
