using System;
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// Intersection tests between circles, line segments and rectangles.
    /// </summary>
    public static class CollisionMath
    {
        /// <summary>
        /// Where a line segment met a circle or a rectangle.
        /// </summary>
        public struct CircleLineCollisionResult
        {
            public Vector2 Point;
        }

        /// <summary>
        /// True when the segment from start to end enters the circle: it passes within radius of
        /// center and starts outside it, so a ship's own circle never blocks its line of sight
        /// (World.IsInLineOfSight tests every bot ship). Point is the point of the segment
        /// nearest to the center.
        /// </summary>
        public static bool CircleLineCollide(Vector2 center, float radius, Vector2 start, Vector2 end, ref CircleLineCollisionResult result)
        {
            if (Vector2.DistanceSquared(start, center) < radius * radius)
            {
                return false;
            }
            Vector2 segment = end - start;
            float lengthSquared = segment.LengthSquared();
            float t = 0f;
            if (lengthSquared > 0f)
            {
                t = MathHelper.Clamp(Vector2.Dot(center - start, segment) / lengthSquared, 0f, 1f);
            }
            Vector2 nearest = start + segment * t;
            if (Vector2.DistanceSquared(nearest, center) > radius * radius)
            {
                return false;
            }
            result.Point = nearest;
            return true;
        }

        /// <summary>
        /// True when the segment from start to end enters the rectangle. Point is where it enters,
        /// or start when start lies inside.
        /// </summary>
        public static bool RectangleLineCollide(Rectangle rectangle, Vector2 start, Vector2 end, ref CircleLineCollisionResult result)
        {
            Vector2 segment = end - start;
            float enter = 0f;
            float leave = 1f;
            if (!ClipAxis(start.X, segment.X, rectangle.Left, rectangle.Right, ref enter, ref leave) ||
                !ClipAxis(start.Y, segment.Y, rectangle.Top, rectangle.Bottom, ref enter, ref leave))
            {
                return false;
            }
            result.Point = start + segment * enter;
            return true;
        }

        /// <summary>
        /// Narrows [enter, leave] to the part of the segment between min and max on one axis.
        /// </summary>
        static bool ClipAxis(float start, float delta, float min, float max, ref float enter, ref float leave)
        {
            if (delta == 0f)
            {
                return start >= min && start <= max;
            }
            float t1 = (min - start) / delta;
            float t2 = (max - start) / delta;
            if (t1 > t2)
            {
                float swap = t1;
                t1 = t2;
                t2 = swap;
            }
            enter = Math.Max(enter, t1);
            leave = Math.Min(leave, t2);
            return enter <= leave;
        }

        public static bool CircleCircleIntersect(Vector2 center1, float radius1, Vector2 center2, float radius2)
        {
            return CircleCircleIntersectFactor(center1, radius1, center2, radius2) > 0f;
        }

        /// <summary>
        /// How deeply two circles overlap: the square of the sum of their radii less the square
        /// of the distance between their centers, or zero when they do not overlap.
        /// </summary>
        public static float CircleCircleIntersectFactor(Vector2 center1, float radius1, Vector2 center2, float radius2)
        {
            float reach = radius1 + radius2;
            return Math.Max(0f, reach * reach - Vector2.DistanceSquared(center1, center2));
        }

        /// <summary>
        /// True when the circle overlaps the rectangle.
        /// </summary>
        public static bool CircleRectangleCollide(Vector2 center, float radius, Rectangle rectangle)
        {
            Vector2 nearest = new Vector2(MathHelper.Clamp(center.X, rectangle.Left, rectangle.Right),
                                          MathHelper.Clamp(center.Y, rectangle.Top, rectangle.Bottom));
            return Vector2.DistanceSquared(center, nearest) < radius * radius;
        }
    }
}
