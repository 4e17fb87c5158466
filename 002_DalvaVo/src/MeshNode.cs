/*
 * Holds one navigation-mesh polygon with its adjacency, filled in by NavigationMesh.AddConnection,
 * which appends to Neighbors and Boundaries together so that Boundaries[i] is the edge shared with
 * Neighbors[i].
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    /// <summary>
    /// Node of the navigation mesh: a polygon with its neighbors and the boundaries shared with them.
    /// </summary>
    public class MeshNode
    {
        private int index;
        private List<int> costs;
        private List<Boundary> boundaries;
        private List<MeshNode> neighbors;

        /// <summary>
        /// ind should be unique per node, since PathPlanner uses Index as both row and column of
        /// the shared planned-path table.
        /// </summary>
        public MeshNode(Polygon value, int ind)
        {
            this.Polygon = value;
            index = ind;
        }

        public Polygon Polygon
        {
            get;
            private set;
        }

        /// <summary>
        /// Created on first access, so callers can add to it directly; a node with no connections
        /// has an empty list.
        /// </summary>
        public List<MeshNode> Neighbors
        {
            get
            {
                if (neighbors == null)
                    neighbors = new List<MeshNode>();
                return neighbors;
            }
        }

        public List<Boundary> Boundaries
        {
            get
            {
                if (boundaries == null)
                    boundaries = new List<Boundary>();
                return boundaries;
            }
        }

        public List<int> Costs
        {
            get
            {
                if (costs == null)
                    costs = new List<int>();
                return costs;
            }
        }

        public int Index
        {
            get
            {
                return index;
            }
        }
    }
}
