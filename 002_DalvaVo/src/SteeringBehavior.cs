using System;
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// The set of steering behaviours for an Autonomus Entity.
    /// </summary>
    class SteeringBehavior : Behavior
    {
        /// <summary>
        /// max_speed is not read in this class.
        /// </summary>
        const float max_speed = 10.0f;
        const float slowing_distance = 150f;
        const float minDistanceToCollision = 10000f;
        const float max_force = 1.3f;
        // Magnitud de la línea que proyecta el punto ahead (tanto la inferior como la superior)
        const float awareness_factor = 200.0f;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="steeredShip">Entity that this behavior entails. Must be non-null</param>
        /// <param name="world"></param>
        public SteeringBehavior(Ship steeredShip, World world) 
            : base(steeredShip)
        {

            if (steeredShip == null)
                throw new ArgumentNullException("entity");
            if (world == null)
                throw new ArgumentNullException("world");
            this.world = world;
            this.steeredShip = steeredShip;
        }
        private World world;
        private Ship steeredShip;

        // Variables auxiliares para poder representar las lineas en el debug ui
        Vector2 leftAntenna;
        Vector2 rightAntenna;

        /// <summary>
        /// Returns the point that lies left of
        /// </summary>
        public Vector2 LeftAntenna
        {
            get { return leftAntenna; }
            set { leftAntenna = value; }
        }

        /// <summary>
        /// Returns the point that lies right of right
        /// </summary>
        public Vector2 RightAntenna
        {
            get { return rightAntenna; }
            set { rightAntenna = value; }
        }

        /// <summary>
        /// Generates the impulse to step over a global coordinated point
        /// </summary>
        /// <param name="target">Global space point</param>
        /// <returns></returns>
        public Vector2 Arrival(Vector2 target, Vector2 forward)
        {
            Vector2 toTarget = target - shipOBJ.Position;
            Vector2 desiredVelocity;
            float distance = toTarget.Length();

            if (distance < slowing_distance)
            {
                // Inside slowing_distance the result is forward scaled by (distance+radius)/150 -
                // 1; with distance 100 and radius 20 that is -0.2*forward, which brakes.
                Vector2 offset = forward * ((distance + shipOBJ.Radius) / slowing_distance);
                desiredVelocity = -forward + offset;
            }
            else
            {
                // Outside slowing_distance Arrival adds no force.
                desiredVelocity = Vector2.Zero;
            }

            return desiredVelocity;
        }

        /// <summary>
        /// Returns a sideways push away from the nearest obstacle on the feeler ahead, or zero when
        /// nothing is within 100 units (10000 squared).
        /// </summary>
        public Vector2 AvoidObstacles2(Vector2 newDirection)
        {

            bool fromShip = false;
            float factor = 0;
            // new direction is the new direction of movement; with none there is nothing to avoid.
            if (newDirection == Vector2.Zero)
                return Vector2.Zero;
            Vector2 initial = newDirection;
            initial.Normalize();

            int inFront = 0;

            Vector2 ahead = initial * awareness_factor;

            // Side feelers at ±0.4 rad are only stored for display and play no part in collision
            // tests.
            leftAntenna = Vector2.Transform(ahead, Matrix.CreateRotationZ(-0.4f));
            rightAntenna = Vector2.Transform(ahead, Matrix.CreateRotationZ(0.4f));


            leftAntenna.X += this.shipOBJ.Position.X;
            leftAntenna.Y += this.shipOBJ.Position.Y;

            rightAntenna.X += this.shipOBJ.Position.X;
            rightAntenna.Y += this.shipOBJ.Position.Y;

            ahead.X += this.shipOBJ.Position.X;
            ahead.Y += this.shipOBJ.Position.Y;

            Vector2 steeringForce = Vector2.Zero;
            Vector2 closestIntersectionPoint = Vector2.Zero;

            float? closestIntersection = null;
            CollisionMath.CircleLineCollisionResult collResult = new CollisionMath.CircleLineCollisionResult();

            foreach (BotShip other in world.botShips)
            {
                if (other == null || other == steeredShip)
                    continue;

                if (!this.ConsiderEntityAnObstacle(other))
                    continue;

                bool collStateCenter = CollisionMath.CircleLineCollide(other.Position, other.Radius * 2, steeredShip.Position, ahead, ref collResult);
                bool collStateCenterBody = CollisionMath.CircleCircleIntersect(other.Position, other.Radius, steeredShip.Position, steeredShip.Radius*2);
                
                if (!collStateCenter && !collStateCenterBody)
                    continue;

                float intersectionDistance = Vector2.DistanceSquared(other.Position, steeredShip.Position);

                if (!closestIntersection.HasValue ||
                    intersectionDistance < closestIntersection.Value)
                {
                    // inFront counts each new closest ship, so two or more ships in turn cancel
                    // avoidance below.
                    inFront++;
                    closestIntersection = intersectionDistance;
                    closestIntersectionPoint = other.Position;
                }
            }

            for (int i = 0; i < World.localShips.Length; i++)
            {
                // Any local ship within 300 units, with both radii 150, counts, whatever its
                // heading; this may include the steered ship itself. An empty slot is skipped.
                if (World.localShips[i] == null)
                    continue;
                float overlap = CollisionMath.CircleCircleIntersectFactor(World.localShips[i].Position, slowing_distance, steeredShip.Position,slowing_distance);

                if (overlap==0)
                    continue;

                float intersectionDistance = Vector2.DistanceSquared(World.localShips[i].Position, steeredShip.Position);

                if (!closestIntersection.HasValue ||
                    intersectionDistance < closestIntersection.Value)
                {
                    // repel form that body
                    fromShip = true;
                    // The overlap factor is scaled by 1/40000 and later weakens the push away from
                    // ships.
                    factor = overlap/(40000f);
                    inFront++;
                    closestIntersection = intersectionDistance;
                    closestIntersectionPoint = World.localShips[i].Position;
                }
            }


            // Walls only update the closest point and leave inFront unchanged, so they never block
            // avoidance.
            foreach (var item in CollisionManager.Barriers)
            {
                bool hit = CollisionMath.RectangleLineCollide(item, steeredShip.Position, ahead, ref collResult);
                if (!hit)
                    continue;
                Vector2 intersect = collResult.Point;

                float intersectionDistance = Vector2.DistanceSquared(intersect, steeredShip.Position);

                if (!closestIntersection.HasValue ||
                    intersectionDistance < closestIntersection.Value)
                {
                    closestIntersection = intersectionDistance;
                    closestIntersectionPoint = intersect;
                }
            }

            // si 'closestIntersection' no tiene valor es que no hubo colisión. En otro caso,
            // CI tiene un valor que es la distancia, y closestIntPoint tiene la location del 
            // obstaculo. Si la distancia es menor que un umbral definido, podemos tirar.
            if (closestIntersection.HasValue && 
                closestIntersection.Value < minDistanceToCollision && inFront < 2)
            {
                // Desde la nave pasando por el punto de colisión
                Vector2 dist = this.steeredShip.Position - closestIntersectionPoint;


                // Takes the part of the away vector that is at right angles to the heading, so the
                // push is sideways only.
                steeringForce = dist - Vector2.Dot(dist, initial) * initial;

                // An obstacle straight ahead leaves no sideways component, or only rounding noise
                // with no side to it, and so no push.
                if (steeringForce.LengthSquared() > 0.0001f)
                    steeringForce.Normalize();
                else
                    steeringForce = Vector2.Zero;
                steeringForce *= max_force;
                if (fromShip)
                {
                    steeringForce *= factor;
                    // The push away from a ship is turned by -1.9 rad, so it points mostly
                    // backward and off to one side.
                    steeringForce = Vector2.Transform(steeringForce, Matrix.CreateRotationZ(-1.9f));
                }
            }
            return steeringForce;
        }

        /// <summary>
        /// Evaluates whether DynamicBody should be attached to a obstacle avoidance behavior or not.
        /// </summary>
        /// <param name="entity">The entity that will be considered an obstacle.</param>
        /// <returns></returns>
        public bool ConsiderEntityAnObstacle(GameplayObject entity)
        {
            // Ignores itself, power-ups and its own projectiles.
            return this.shipOBJ != entity &&
                   !(entity is PowerUp) && !(entity is Projectile && ((Projectile)entity).Owner == this.shipOBJ);
        }
    }
}
