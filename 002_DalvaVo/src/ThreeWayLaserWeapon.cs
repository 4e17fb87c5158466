/*
 * Fires three bolts per shot: one straight backward from the ship, and two forward, each turned
 * 1.5 degrees outward and shifted 12 units sideways. The backward bolt takes -direction, while the
 * two side bolts use headings rebuilt from the aim angle. The price is three bolts' worth of
 * bauble energy, and AI ships fire every 0.35 seconds instead of 0.25.
 */
using System;
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// A primary weapon that fires bullets
    /// </summary>
    public class ThreeWayLaserWeapon : LaserWeapon
    {
		static readonly float laserSpreadRadians = MathHelper.ToRadians(1.5f);
		// T T X T T for 3, all others linear from X
		const float laserSpread = 12f;
		const int projectiles_fired = 3;
        public ThreeWayLaserWeapon(Ship owner)
            : base(owner)
        {
			owner.WeaponIndex = (int)WeaponID.ThreeWayLaser;
			owner.TriggerPFX(owner.Position,0);
            fireDelay = .25f;
			if ( owner.IsArtificial ) fireDelay = .35f;
        }

        protected override void CreateProjectiles(Vector2 direction)
        {
			// Three bolts: rate × (count + 1) × 3.
			owner.BaubleCount -= WorldRules.laserEnergyDepletion * (owner.BaubleCount + 1) * projectiles_fired;
			if ( owner.BaubleCount < 0 ) owner.BaubleCount = 0;

			// A perpendicular of length 12 for a unit direction. Aim (1, 0) gives (0, 12).
			Vector2 offset = Vector2.Multiply(new Vector2(-direction.Y,direction.X),laserSpread);
			// The angle from screen up (0, -1) is unsigned from acos and assumes a unit direction.
			// Aim (1, 0) gives π/2.
			float angle = (float)Math.Acos(Vector2.Dot(new Vector2(0,-1),direction));
			// The dot product here reduces to direction.X, so headings to the right get a positive
			// angle and headings to the left a negative one.
			angle *= (Vector2.Dot(new Vector2(0,-1),new Vector2(direction.Y,-direction.X)) > 0) ? 1f : -1f;
			// (sin a, -cos a) rebuilds the heading, and the 1.5-degree offsets tilt each side bolt
			// outward. At a = π/2 the left bolt aims about (0.9997, -0.026).
			Vector2 left  = new Vector2((float)Math.Sin(angle - laserSpreadRadians),-(float)Math.Cos(angle - laserSpreadRadians));
			Vector2 right = new Vector2((float)Math.Sin(angle + laserSpreadRadians),-(float)Math.Cos(angle + laserSpreadRadians));
			
            LaserProjectile new_projectile;
            // The backward bolt keeps the spawn point LaserProjectile gave it.
            new_projectile = new LaserProjectile(owner, -direction);
            new_projectile.Initialize();
            owner.Projectiles.Add(new_projectile);

            new_projectile = new LaserProjectile(owner, left);
            new_projectile.Initialize();
            owner.Projectiles.Add(new_projectile);
			// The left-angled bolt moves to the offset side, and the right-angled one on the next
			// shot moves opposite.
			new_projectile.Position += offset;

            new_projectile = new LaserProjectile(owner, right);
            new_projectile.Initialize();
            owner.Projectiles.Add(new_projectile);
			new_projectile.Position -= offset;
        }
    }
}
