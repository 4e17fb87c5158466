/*
 * Fires one laser bolt on a slow 1.25-second delay and charges the owner's bauble energy for it.
 * The firing sound is picked once, in the constructor, from the owner's bauble count at that
 * moment.
 */
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// A primary weapon that fires bullets
    /// </summary>
    public class GhostWeapon : Weapon
    {
		const int projectiles_fired = 1;
        public GhostWeapon(Ship owner)
            : base(owner)
        {
			owner.WeaponIndex = (int)WeaponID.Ghost;
			owner.TriggerPFX(owner.Position,0);
            fireDelay = 1.25f;
			int index = 0;
			// Counts of 3, 4 and 5 give indexes 0, 1 and 2, which choose the three laser sounds.
			// The cast truncates, so 4.7 gives 1, and counts of 2 or less, or 6 and up, end on the
			// first sound.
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
			// One bolt's price: rate × (count + 1), clamped at zero on the next line.
			owner.BaubleCount -= WorldRules.laserEnergyDepletion * (owner.BaubleCount + 1) * projectiles_fired;
			if ( owner.BaubleCount < 0 ) owner.BaubleCount = 0;
            LaserProjectile new_projectile = new LaserProjectile(owner, direction);
            new_projectile.Initialize();
            owner.Projectiles.Add(new_projectile);
        }
    }
}
