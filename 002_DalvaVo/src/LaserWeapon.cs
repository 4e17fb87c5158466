/*
 * The single-bolt laser: each shot spends bauble energy and adds one LaserProjectile to the
 * owner's projectile list. The double, triple, two-way and three-way lasers derive from it, so
 * this constructor runs before theirs, and they overwrite the weapon index and delay set here.
 */
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// A primary weapon that fires bullets
    /// </summary>
    public class LaserWeapon : Weapon
    {
		const int projectiles_fired = 1;
        public LaserWeapon(Ship owner)
            : base(owner)
        {
			owner.WeaponIndex = (int)WeaponID.Laser;
            fireDelay = .15f;
			// AI-controlled ships fire every 0.2 seconds instead of 0.15.
			if ( owner.IsArtificial ) fireDelay = .2f;
			// Bauble counts 3, 4 and 5 select sounds 1, 2 and 3, and any other count selects sound
			// 1. For example, a count of 3.9 truncates to index 0.
			int index = 0;
			if ( owner.BaubleCount > 2 )
			{
				index = (int)(owner.BaubleCount - 3);
			}
			switch ( index )
			{
				case 0:
					fireSoundEffect = WorldRules.laser1Sound;
					break;
				case 1:
					fireSoundEffect = WorldRules.laser2Sound;
					break;
				case 2:
					fireSoundEffect = WorldRules.laser3Sound;
					break;
				default:
					fireSoundEffect = WorldRules.laser1Sound;
					break;
			}
        }

        protected override void CreateProjectiles(Vector2 direction)
        {
			// A count of 0 still costs the full rate, since the multiplier is count + 1.
			owner.BaubleCount -= WorldRules.laserEnergyDepletion * (owner.BaubleCount + 1 ) * projectiles_fired;
			if ( owner.BaubleCount < 0 ) owner.BaubleCount = 0;
            LaserProjectile new_projectile = new LaserProjectile(owner, direction);
            new_projectile.Initialize();
            owner.Projectiles.Add(new_projectile);
        }
    }
}
