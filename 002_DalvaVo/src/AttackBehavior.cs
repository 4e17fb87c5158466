/*
 * Chooses a target ship for the owning ship from the shared World.localShips array and derives a
 * jittered aim vector toward it. Each Check method stores its pick in the public properties and
 * returns whether one was found. The two visible-enemy checks set VisibleEnemy, and the two
 * nearest-enemy checks set NearestEnemy and IsEnemyClose. AimAtVisibleEnemy only reads
 * VisibleEnemy, so a visible-enemy check has to run first to give it a current target.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using ProjectMercury;

namespace DalvaVo
{
    public class AttackBehavior : Behavior
    {
        /// <summary>
        /// Compared with squared distances, so it marks a range of 2000 units; IsEnemyClose is true
        /// only below it.
        /// </summary>
        private const float minDistanceEnemySquared = 4000000f;
        /// <summary>
        /// Used only for the line-of-sight test in CheckForVisibleEnemy2.
        /// </summary>
        private World world;

        public Ship NearestEnemy
        {
            get;
            private set;
        }

        public bool IsEnemyClose
        {
            get;
            private set;
        }

        public Ship VisibleEnemy
        {
            get;
            private set;
        }

        public AttackBehavior(Ship ship, World world):base(ship)
        {
            this.world = world;
        }

        /// <summary>
        /// Rejects the nearest active other ship when it carries the Ghost weapon with no
        /// projectiles out, or when it lies beyond squared range 500000 (about 707 units); no
        /// line-of-sight test is made here.
        /// </summary>
        public bool CheckForVisibleEnemy()
        {
            // Ships are sorted nearest first, so FirstOrDefault picks the nearest active other ship.
            var others = World.localShips
                .Where(ship => ship != null)
                .Select(ship => new
                {
                    ship = ship,
                    distance = Vector2.DistanceSquared(ship.Position, this.shipOBJ.Position)
                })
                .OrderBy(a => a.distance)
                .Where(a => a.ship.Active && a.ship != this.shipOBJ)
                .Select(a => a.ship);

            Ship nearestVisible = others.FirstOrDefault();
            float nearDist = 10000000000.0f;
            if (nearestVisible != null)
                nearDist = Vector2.DistanceSquared(nearestVisible.Position, this.shipOBJ.Position);
            // && binds tighter than ||, so the Ghost test and the empty-projectile test form one
            // clause. Example: a ship 800 units away gives 640000, above 500000, so VisibleEnemy
            // becomes null.
            if (nearestVisible == null || nearestVisible.WeaponIndex == (int)Weapon.WeaponID.Ghost && nearestVisible.Projectiles.Count == 0 ||
                nearDist > 500000)
            {
                VisibleEnemy = null;
                return false;
            }
            else
            {
                VisibleEnemy = nearestVisible;
                return true;
            }
        }

        /// <summary>
        /// Linear scan for the closest other ship; empty slots and the own ship are skipped.
        /// </summary>
        public bool CheckForVisibleEnemy2()
        {
            // Starts above any expected squared distance; the strict < in the loop keeps the
            // earlier index when two ships tie.
            float distance = 100000000000000.0f;
            float nearestDistance = distance;
            // Stays -1 when there is no other ship.
            int nearestIndex = -1;
            for (int i = 0; i < World.localShips.Length; i++)
            {
                if (World.localShips[i] == null || World.localShips[i] == this.shipOBJ)
                    continue;
                distance = Vector2.DistanceSquared(World.localShips[i].Position, this.shipOBJ.Position);
                if (distance < nearestDistance)
                {
                    nearestIndex = i;
                    nearestDistance = distance;
                }
            }

            // The nearest ship is chosen before the Active test, so an inactive nearest ship makes
            // the method return false even if an active one lies further out.
            Ship nearestVisible = nearestIndex < 0 ? null : World.localShips[nearestIndex];
            float nearDist = 10000000000.0f;
            if (nearestVisible != null && nearestVisible.Active)
                nearDist = Vector2.DistanceSquared(nearestVisible.Position, this.shipOBJ.Position);
            // Same rejection rules as CheckForVisibleEnemy, plus a line-of-sight check between the
            // two ships through World.
            if (nearestVisible == null || !nearestVisible.Active ||
                nearestVisible.WeaponIndex == (int)Weapon.WeaponID.Ghost && nearestVisible.Projectiles.Count == 0 ||
                nearDist > 500000 || !world.IsInLineOfSight(this.shipOBJ, nearestVisible))
            {
                VisibleEnemy = null;
                return false;
            }
            else
            {
                VisibleEnemy = nearestVisible;
                return true;
            }
        }

        /// <summary>
        /// Same nearest-first ordering as CheckForVisibleEnemy.
        /// </summary>
        public bool CheckForNearestEnemy()
        {
            // Has no range limit and rejects a Ghost-armed ship whatever its projectile count; the
            // squared distance is carried along so IsEnemyClose can use it without recomputing.
            var others = World.localShips
                .Where(ship => ship != null)
                .Select(ship => new
                {
                    ship = ship,
                    distance = Vector2.DistanceSquared(ship.Position, this.shipOBJ.Position)
                })
                .OrderBy(a => a.distance)
                .Where(a => a.ship.Active && a.ship != this.shipOBJ)
                .Select(a => new { ship = a.ship, distance = a.distance });

            var nearest = others.FirstOrDefault();

            if (nearest == null || nearest.ship.WeaponIndex == (int)Weapon.WeaponID.Ghost)
            {
                IsEnemyClose = false;
                NearestEnemy = null;
                return false;
            }
            else
            {
                NearestEnemy = nearest.ship;
                // Example: a ship 1500 units away gives 2250000, under 4000000, so IsEnemyClose is
                // true.
                IsEnemyClose = nearest.distance < minDistanceEnemySquared;
                return true;
            }
        }

        /// <summary>
        /// Linear-scan variant that also fails when the own ship is not attacking, and, like
        /// CheckForVisibleEnemy2, tests Active only on the single nearest ship.
        /// </summary>
        public bool CheckForNearestEnemy2()
        {
            float distance = 100000000000000.0f;
            float nearestDistance = distance;
            int nearestIndex = -1;
            for (int i = 0; i < World.localShips.Length; i++)
            {
                if (World.localShips[i] == null || World.localShips[i] == this.shipOBJ)
                    continue;
                distance = Vector2.DistanceSquared(World.localShips[i].Position, this.shipOBJ.Position);
                if (distance < nearestDistance)
                {
                    nearestIndex = i;
                    nearestDistance = distance;
                }
            }

            Ship nearest = nearestIndex < 0 ? null : World.localShips[nearestIndex];
            if (nearest == null || !nearest.Active ||
                nearest.WeaponIndex == (int)Weapon.WeaponID.Ghost && nearest.Projectiles.Count == 0 || !this.shipOBJ.IsAttacking)
            {
                IsEnemyClose = false;
                NearestEnemy = null;
                return false;
            }
            else
            {
                NearestEnemy = nearest;
                IsEnemyClose = nearestDistance < minDistanceEnemySquared;
                return true;
            }
        }

        /// <summary>
        /// Returns the offset from the own ship to a point near VisibleEnemy, not normalized, or
        /// Vector2.Zero when there is no visible enemy.
        /// </summary>
        public Vector2 AimAtVisibleEnemy
        {
            get
            {
                if (VisibleEnemy != null)
                {
                    Vector2 victimPosition = VisibleEnemy.Position;
                    // Jitter scales with distance: an enemy 300 units away gives ranny 30, and
                    // each axis gets NextDouble times Next(30) added, so farther targets get a
                    // looser aim.
                    int ranny = (int)((victimPosition - shipOBJ.Position).Length() / 10f);
                    victimPosition.X = victimPosition.X + (float)random.NextDouble() * random.Next(ranny);
                    victimPosition.Y = victimPosition.Y + (float)random.NextDouble() * random.Next(ranny);
                    return victimPosition - shipOBJ.Position;
                }
                else
                    return Vector2.Zero;

            }
        }
    }
}
