using System.Linq;
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// Supplies the cost estimate that guides a path search between two points.
    /// </summary>
    public interface IPathHeuristic
    {
        /// <summary>
        /// Returns the estimated cost of traveling from "from"
        /// to "to".
        /// </summary>
        float EstimatePathCost(Vector2 from, Vector2 to);
    }
}
