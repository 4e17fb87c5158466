/*
 * Fires three forward bolts per shot: one along the aim, plus one on each side, turned 1.5 degrees
 * outward and shifted 12 units sideways. It shares ThreeWayLaserWeapon's angle maths. AI ships
 * fire every 0.4 seconds instead of 0.25.
 */
using System;
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// A primary weapon that fires bullets
    /// </summary>
    public class TripleLaserWeapon : LaserWeapon
    {
		static readonly float laserSpreadRadians = MathHelper.ToRadians(1.5f);
		// T T X T T for 3, all others linear from X
		const float laserSpread = 12f;
		const int projectiles_fired = 3;
        public TripleLaserWeapon(Ship owner)
            : base(owner)
        {
			owner.WeaponIndex = (int)WeaponID.TripleLaser;
	        owner.TriggerPFX(owner.Position,0);
            fireDelay = .25f;
			if ( owner.IsArtificial ) fireDelay = .4f;
        }

        protected override void CreateProjectiles(Vector2 direction)
        {
			// The price counts three bolts: rate × (count + 1) × 3, clamped at zero.
			owner.BaubleCount -= WorldRules.laserEnergyDepletion * (owner.BaubleCount + 1) * projectiles_fired;
			if ( owner.BaubleCount < 0 ) owner.BaubleCount = 0;

			Vector2 offset = Vector2.Multiply(new Vector2(-direction.Y,direction.X),laserSpread);
			// acos against screen up gives the unsigned aim angle, valid for a unit direction. Aim
			// (0, -1) gives 0.
			float angle = (float)Math.Acos(Vector2.Dot(new Vector2(0,-1),direction));
			// Negates the angle when direction.X is zero or less, so leftward aims turn the other
			// way.
			angle *= (Vector2.Dot(new Vector2(0,-1),new Vector2(direction.Y,-direction.X)) > 0) ? 1f : -1f;
			// Rebuilds headings from the signed angle at minus and plus 1.5 degrees. For straight
			// up, left is about (-0.026, -0.9997).
			Vector2 left  = new Vector2((float)Math.Sin(angle - laserSpreadRadians),-(float)Math.Cos(angle - laserSpreadRadians));
			Vector2 right = new Vector2((float)Math.Sin(angle + laserSpreadRadians),-(float)Math.Cos(angle + laserSpreadRadians));
			
            LaserProjectile new_projectile;
            // The centre bolt follows the aim unchanged and keeps its spawn point.
            new_projectile = new LaserProjectile(owner, direction);
            new_projectile.Initialize();
            owner.Projectiles.Add(new_projectile);

            new_projectile = new LaserProjectile(owner, left);
            new_projectile.Initialize();
            owner.Projectiles.Add(new_projectile);
			// Side bolts shift 12 units on opposite sides of the aim line, for a unit direction.
			new_projectile.Position += offset;

            new_projectile = new LaserProjectile(owner, right);
            new_projectile.Initialize();
            owner.Projectiles.Add(new_projectile);
			new_projectile.Position -= offset;
        }
    }
}
