using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// A* search over the nodes of a navigation mesh, with costs given by an IPathHeuristic
    /// between the centers of the nodes.
    /// </summary>
    public class AStar
    {
        private readonly IPathHeuristic heuristic;

        public AStar(IPathHeuristic heuristic)
        {
            this.heuristic = heuristic;
        }

        /// <summary>
        /// Returns the nodes from start to goal, both included, or null when goal cannot be
        /// reached from start. Of equal costs, the node queued first is taken first.
        /// </summary>
        public List<MeshNode> FindPath(MeshNode start, MeshNode goal)
        {
            List<MeshNode> open = new List<MeshNode>();
            HashSet<MeshNode> closed = new HashSet<MeshNode>();
            Dictionary<MeshNode, MeshNode> cameFrom = new Dictionary<MeshNode, MeshNode>();
            Dictionary<MeshNode, float> costSoFar = new Dictionary<MeshNode, float>();
            Dictionary<MeshNode, float> estimatedTotal = new Dictionary<MeshNode, float>();

            Vector2 goalCenter = Center(goal);
            open.Add(start);
            costSoFar[start] = 0;
            estimatedTotal[start] = heuristic.EstimatePathCost(Center(start), goalCenter);

            while (open.Count > 0)
            {
                MeshNode current = open[0];
                for (int i = 1; i < open.Count; i++)
                {
                    if (estimatedTotal[open[i]] < estimatedTotal[current])
                        current = open[i];
                }

                if (current == goal)
                {
                    List<MeshNode> path = new List<MeshNode>();
                    for (MeshNode node = goal; node != start; node = cameFrom[node])
                        path.Add(node);
                    path.Add(start);
                    path.Reverse();
                    return path;
                }

                open.Remove(current);
                closed.Add(current);

                foreach (MeshNode neighbor in current.Neighbors)
                {
                    if (closed.Contains(neighbor))
                        continue;

                    float cost = costSoFar[current] + heuristic.EstimatePathCost(Center(current), Center(neighbor));
                    float known;
                    if (costSoFar.TryGetValue(neighbor, out known) && known <= cost)
                        continue;

                    cameFrom[neighbor] = current;
                    costSoFar[neighbor] = cost;
                    estimatedTotal[neighbor] = cost + heuristic.EstimatePathCost(Center(neighbor), goalCenter);
                    if (!open.Contains(neighbor))
                        open.Add(neighbor);
                }
            }
            return null;
        }

        /// <summary>
        /// The mean of the polygon's points.
        /// </summary>
        private static Vector2 Center(MeshNode node)
        {
            Vector2 sum = Vector2.Zero;
            foreach (Vector2 point in node.Polygon.Points)
                sum += point;
            return sum / node.Polygon.N;
        }
    }
}
