/*
 * Fires one bolt forward and one backward from the same point on each shot, charged as two bolts.
 * AI ships fire every 0.22 seconds instead of 0.15.
 */
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// A primary weapon that fires bullets
    /// </summary>
    public class TwoWayLaserWeapon : LaserWeapon
    {
		// T T X T T for 3, all others linear from X
		const float laserSpread = 0f;
		const int projectiles_fired = 2;
        public TwoWayLaserWeapon(Ship owner)
            : base(owner)
        {
			owner.WeaponIndex = (int)WeaponID.TwoWayLaser;
			owner.TriggerPFX(owner.Position,0);
            fireDelay = .15f;
			if ( owner.IsArtificial ) fireDelay = .22f;
        }

        protected override void CreateProjectiles(Vector2 direction)
        {
			// Two bolts: with rate r and a count of 1, this removes r × 2 × 2 = 4r.
			owner.BaubleCount -= WorldRules.laserEnergyDepletion * (owner.BaubleCount + 1) * projectiles_fired;
			if ( owner.BaubleCount < 0 ) owner.BaubleCount = 0;

			// With laserSpread at 0 the offset is the zero vector, so both position shifts leave
			// the bolts on their spawn points.
			Vector2 offset = Vector2.Multiply(new Vector2(-direction.Y,direction.X),laserSpread);
		
            // The first bolt flies opposite the aim, and the second follows it.
            LaserProjectile new_projectile1 = new LaserProjectile(owner, -direction);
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
