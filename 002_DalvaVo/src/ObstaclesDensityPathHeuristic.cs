using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// Represent a path choice heuristic, given by the density (ammount) of obstacles
    /// the Body will collide with when trying to pick that election. This heuristic should be 
    /// ussed in conjunction to another path-length heuristic to improve the path choice.
    /// </summary>
    public class ObstaclesDensityPathHeuristic : IPathHeuristic
    {
        private readonly World world;

        public ObstaclesDensityPathHeuristic(World world)
        {
            if (world == null)
                throw new ArgumentNullException("world");
            this.world = world;
        }

        // radar is twice the radius of the obstacle.
        const float radarFactor = 2;

        /// <summary>
        /// Sums radius over mass for every bauble whose circle, enlarged to twice its radius,
        /// touches the from-to segment; zero when none do.
        /// </summary>
        public float EstimatePathCost(Vector2 from, Vector2 to)
        {
            float total = 0;

            CollisionMath.CircleLineCollisionResult colResult = new CollisionMath.CircleLineCollisionResult();
            for (int i = 0; i < world.baubles.Length; i++)
            {
                Bauble obs = world.baubles[i];
                if (CollisionMath.CircleLineCollide(obs.Position, obs.Radius * radarFactor, from, to, ref colResult))
                {
                    total += obs.Radius / obs.Mass;
                }
            }
            return total;
        }
    }
}
