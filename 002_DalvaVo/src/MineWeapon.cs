/*
 * Deploys one MineProjectile in the firing direction every 1.5 seconds. Each mine is paid for at
 * the mine energy rate, not the laser rate.
 */
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// A secondary weapon that spawns a stationary mine.
    /// </summary>
    public class MineWeapon : Weapon
    {
		const int projectiles_fired = 1;
		const float mineSpawnDistance = 8f;

        public MineWeapon(Ship owner)
            : base(owner)
        {
            fireDelay = 1.5f;
        }

        protected override void CreateProjectiles(Vector2 direction)
        {
			// The price rises with the count: rate × (count + 1) × 1, clamped at zero.
			owner.BaubleCount -= WorldRules.mineEnergyDepletion * (owner.BaubleCount + 1) * projectiles_fired;
			if ( owner.BaubleCount < 0 ) owner.BaubleCount = 0;
            MineProjectile new_projectile = new MineProjectile(owner, direction);
            new_projectile.Initialize();
            owner.Projectiles.Add(new_projectile);
			// The position is set after construction so the mine starts clear of the hull. For a
			// unit direction, a ship of radius 20 and a mine of radius 10, the mine sits 20 + 10 +
			// 8 = 38 units out.
			new_projectile.Position = owner.Position + direction * ( owner.Radius + new_projectile.Radius + mineSpawnDistance );
        }
    }
}
