using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// Holds every live object of the arena with the barriers and free space of its map, moves
    /// the objects each frame and lets those that meet touch each other.
    /// </summary>
    public static class CollisionManager
    {
        const int maximumSpawnAttempts = 50;

        static BatchRemovalCollection<GameplayObject> collection = new BatchRemovalCollection<GameplayObject>();
        static List<Rectangle> barriers = new List<Rectangle>();
        static List<Rectangle> freeSpaceRectangles = new List<Rectangle>();

        public static BatchRemovalCollection<GameplayObject> Collection
        {
            get { return collection; }
        }

        /// <summary>
        /// The solid parts of the map; nothing moves into them.
        /// </summary>
        public static List<Rectangle> Barriers
        {
            get { return barriers; }
        }

        /// <summary>
        /// The open parts of the map, where objects are spawned.
        /// </summary>
        public static List<Rectangle> FreeSpaceRectangles
        {
            get { return freeSpaceRectangles; }
        }

        #region Updating

        /// <summary>
        /// Moves every active object by its velocity, stopping it at barriers, then lets each
        /// pair of overlapping objects touch, and bounces those that both agree to it.
        /// </summary>
        public static void Update(float elapsedTime)
        {
            collection.ApplyPendingRemovals();

            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].Active)
                {
                    Move(collection[i], elapsedTime);
                }
            }

            for (int i = 0; i < collection.Count; i++)
            {
                for (int j = i + 1; j < collection.Count; j++)
                {
                    GameplayObject first = collection[i];
                    GameplayObject second = collection[j];
                    if (!first.Active || !second.Active ||
                        !CollisionMath.CircleCircleIntersect(first.Position, first.Radius, second.Position, second.Radius))
                    {
                        continue;
                    }

                    bool firstBounces = first.Touch(second);
                    bool secondBounces = second.Touch(first);
                    if (firstBounces && secondBounces && first.Active && second.Active)
                    {
                        Bounce(first, second);
                    }
                }
            }

            collection.ApplyPendingRemovals();
        }

        /// <summary>
        /// Moves the object by its velocity and pushes it back out of any barrier it then
        /// overlaps. A projectile that meets a barrier dies there; a ship loses the part of its
        /// velocity that goes into the barrier, so it slides along it, and anything else bounces.
        /// A projectile at rest stays where it was laid.
        /// </summary>
        static void Move(GameplayObject gameplayObject, float elapsedTime)
        {
            Vector2 movement = gameplayObject.Velocity * elapsedTime;
            if (movement == Vector2.Zero && gameplayObject is Projectile)
            {
                return;
            }

            Vector2 position = gameplayObject.Position + movement;
            Vector2 velocity = gameplayObject.Velocity;
            float radius = gameplayObject.Radius;
            bool blocked = false;

            for (int i = 0; i < barriers.Count; i++)
            {
                Rectangle barrier = barriers[i];
                Vector2 nearest = new Vector2(MathHelper.Clamp(position.X, barrier.Left, barrier.Right),
                                              MathHelper.Clamp(position.Y, barrier.Top, barrier.Bottom));
                Vector2 away = position - nearest;
                float distanceSquared = away.LengthSquared();
                if (distanceSquared >= radius * radius)
                {
                    continue;
                }
                blocked = true;

                Vector2 normal;
                float depth;
                if (distanceSquared > 0f)
                {
                    float distance = (float)Math.Sqrt(distanceSquared);
                    normal = away / distance;
                    depth = radius - distance;
                }
                else
                {
                    // The center is inside: out through the nearest side.
                    float left = position.X - barrier.Left, right = barrier.Right - position.X;
                    float top = position.Y - barrier.Top, bottom = barrier.Bottom - position.Y;
                    float side = Math.Min(Math.Min(left, right), Math.Min(top, bottom));
                    normal = (side == left) ? -Vector2.UnitX : (side == right) ? Vector2.UnitX : (side == top) ? -Vector2.UnitY : Vector2.UnitY;
                    depth = side + radius;
                }
                position += normal * depth;

                float into = Vector2.Dot(velocity, normal);
                if (into < 0f)
                {
                    velocity -= normal * (into * ((gameplayObject is Ship) ? 1f : 2f));
                }
            }

            if (blocked && gameplayObject is Projectile)
            {
                gameplayObject.Die(null, false);
                return;
            }
            gameplayObject.Position = position;
            gameplayObject.Velocity = velocity;
        }

        /// <summary>
        /// An elastic collision of two circles, weighted by their masses, that also pushes them
        /// apart.
        /// </summary>
        static void Bounce(GameplayObject first, GameplayObject second)
        {
            Vector2 normal = second.Position - first.Position;
            float distance = normal.Length();
            normal = (distance > 0f) ? normal / distance : Vector2.UnitX;

            float inverseFirst = 1f / first.Mass;
            float inverseSecond = 1f / second.Mass;
            float inverseTotal = inverseFirst + inverseSecond;

            float closing = Vector2.Dot(second.Velocity - first.Velocity, normal);
            if (closing < 0f)
            {
                float impulse = -2f * closing / inverseTotal;
                first.Velocity -= normal * (impulse * inverseFirst);
                second.Velocity += normal * (impulse * inverseSecond);
            }

            float overlap = first.Radius + second.Radius - distance;
            first.Position -= normal * (overlap * inverseFirst / inverseTotal);
            second.Position += normal * (overlap * inverseSecond / inverseTotal);
        }

        #endregion

        #region Spawning

        /// <summary>
        /// A random point in the free space whose circle of the given radius touches neither a
        /// barrier nor another active object. After maximumSpawnAttempts misses the last point
        /// tried is returned.
        /// </summary>
        public static Vector2 FindSpawnPoint(GameplayObject spawnedObject, float radius)
        {
            Vector2 spawnPoint = Vector2.Zero;
            for (int attempt = 0; attempt < maximumSpawnAttempts; attempt++)
            {
                spawnPoint = RandomPoint(radius);
                if (IsClear(spawnedObject, spawnPoint, radius))
                {
                    break;
                }
            }
            return spawnPoint;
        }

        static Vector2 RandomPoint(float radius)
        {
            Rectangle area = World.dimensions;
            if (freeSpaceRectangles.Count > 0)
            {
                area = freeSpaceRectangles[RandomMath.Random.Next(freeSpaceRectangles.Count)];
            }
            float marginX = MathHelper.Min(radius, area.Width / 2f);
            float marginY = MathHelper.Min(radius, area.Height / 2f);
            return new Vector2(
                MathHelper.Lerp(area.Left + marginX, area.Right - marginX, (float)RandomMath.Random.NextDouble()),
                MathHelper.Lerp(area.Top + marginY, area.Bottom - marginY, (float)RandomMath.Random.NextDouble()));
        }

        static bool IsClear(GameplayObject spawnedObject, Vector2 point, float radius)
        {
            for (int i = 0; i < barriers.Count; i++)
            {
                if (CollisionMath.CircleRectangleCollide(point, radius, barriers[i]))
                {
                    return false;
                }
            }
            for (int i = 0; i < collection.Count; i++)
            {
                GameplayObject other = collection[i];
                if (other != spawnedObject && other.Active &&
                    CollisionMath.CircleCircleIntersect(point, radius, other.Position, other.Radius))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
