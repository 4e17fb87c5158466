/*
 * Fires one laser bolt every 0.12 seconds, the shortest delay among these weapons, with the plain
 * laser's sound choice. Unlike the laser-derived weapons, it sets no slower delay for AI ships.
 */
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// A primary weapon that fires bullets
    /// </summary>
    public class TurboBoostWeapon : Weapon
    {
		const int projectiles_fired = 1;
        public TurboBoostWeapon(Ship owner)
            : base(owner)
        {
			owner.WeaponIndex = (int)WeaponID.TurboBoost;
			owner.TriggerPFX(owner.Position,0);
            fireDelay = .12f;
			int index = 0;
			// The threshold only moves the cut-off within (2, 3), where the cast gives 0 either
			// way. So counts 3, 4 and 5 pick sounds 1, 2 and 3, and anything else picks sound 1.
			if ( owner.BaubleCount > 2.99999f )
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
			// Charged as a single bolt: rate × (count + 1), clamped at zero.
			owner.BaubleCount -= WorldRules.laserEnergyDepletion * (owner.BaubleCount + 1) * projectiles_fired;
			if ( owner.BaubleCount < 0 ) owner.BaubleCount = 0;
            LaserProjectile new_projectile = new LaserProjectile(owner, direction);
            new_projectile.Initialize();
            owner.Projectiles.Add(new_projectile);
        }
    }
}
