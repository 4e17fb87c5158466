using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// Heuristic for estimating the path cost between a start and a goal, by using the
    /// euclidean distance.
    /// </summary>
    public class EuclideanPathHeuristic : IPathHeuristic
    {
        /// <summary>
        /// Instantiates a PathHeuristic.
        /// </summary>
        public EuclideanPathHeuristic() { }

        /// <summary>
        /// Instantiates a PathHeuristic.
        /// </summary>
        /// <param name="next">Next path heuristic to chain up. 
        /// The result cost would be the application of blendOperator between a.EstimatePathCost and 
        /// this.EstimatePathCost. Specify [null] for finish the chaining of heuristics.</param>
        /// <param name="blendOperator">
        /// Expression to blend the estimation of this IPathHeuristic and the next IPathHeuristic in
        /// the chain. This means you should mix up the values awayfrom 1 if you whish to give more importance
        /// to the next IPathHeuristic or the current one. For example, if you want to make the next
        /// Heuristic do a straight multiplication, then you should provide [(a,b)=>a*b] as this param
        /// (a for this PathHeuristic cost and b for next PathHeuristic cost).
        /// </param>
        /// <exception cref="System.ArgumentException">
        /// If next is specified but operator is not provided.</exception>
        public EuclideanPathHeuristic(IPathHeuristic next, Func<float, float, float> blendOperator)
        {
            // A chain without an operator could not blend; a null next with any operator is
            // allowed and the operator is ignored.
            if (next != null && blendOperator == null)
                throw new ArgumentException("especify both next and operator.");
            
            this.next = next;
            this.blendOperator = blendOperator;
        }

        protected IPathHeuristic next;
        protected Func<float, float, float> blendOperator;


        /// <summary>
        /// Straight-line distance, optionally blended with the next heuristic in the chain through
        /// blendOperator.
        /// </summary>
        public float EstimatePathCost(Vector2 from, Vector2 to)
        {
            float thisCost = Vector2.Distance(from, to);
            
            if(next!=null)
            {
                thisCost = blendOperator(thisCost, next.EstimatePathCost(from, to));
            }

            return thisCost;
        }
    }
}
