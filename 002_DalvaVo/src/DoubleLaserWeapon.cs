/*
 * Fires two parallel laser bolts per shot, one on each side of the aim line, and charges the
 * owner's bauble energy for both. LaserWeapon's constructor runs first, so the weapon index and
 * fire delay set here replace its values, while the firing sound it chose is kept.
 */
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// A primary weapon that fires bullets
    /// </summary>
    public class DoubleLaserWeapon : LaserWeapon
    {
		// T T X T T for 3, all others linear from X
		const float laserSpread = 8f;
		const int projectiles_fired = 2;
        public DoubleLaserWeapon(Ship owner)
            : base(owner)
        {
			owner.WeaponIndex = (int)WeaponID.DoubleLaser;
			owner.TriggerPFX(owner.Position, 0);
            fireDelay = .2f;
			if ( owner.IsArtificial ) fireDelay = .25f;
        }

        protected override void CreateProjectiles(Vector2 direction)
        {
			// The cost grows with the current count. With depletion rate r and a count of 2, this
			// removes r × 3 × 2 = 6r, and the next line clamps any overshoot to zero.
			owner.BaubleCount -= WorldRules.laserEnergyDepletion * (owner.BaubleCount + 1) * projectiles_fired;
			if ( owner.BaubleCount < 0 ) owner.BaubleCount = 0;

			// (-Y, X) is the direction turned a quarter turn and scaled to 8. An aim of (1, 0)
			// gives (0, 8), so two unit-direction bolts start 16 units apart.
			Vector2 offset = Vector2.Multiply(new Vector2(-direction.Y,direction.X),laserSpread);
		
            LaserProjectile new_projectile1 = new LaserProjectile(owner, direction);
            new_projectile1.Initialize();
            owner.Projectiles.Add(new_projectile1);
			new_projectile1.Position += offset;

            LaserProjectile new_projectile2 = new LaserProjectile(owner, direction);
            new_projectile2.Initialize();
            owner.Projectiles.Add(new_projectile2);
			new_projectile2.Position -= offset;
        }
    }
}
