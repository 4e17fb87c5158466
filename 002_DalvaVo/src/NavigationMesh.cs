using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace DalvaVo
{
    /// <summary>
    /// Provides fast access
    /// </summary>
    public class NavigationMesh
    {
        /// <summary>
        /// Set of nodes that conform the navigation mesh.
        /// </summary>
        private readonly List<MeshNode> nodeSet;
        public ReadOnlyCollection<MeshNode> Meshes
        {
            get
            {
                return this.nodeSet.AsReadOnly();
            }
        }

        /// <summary>
        /// Creates a new navigation mesh.
        /// </summary>
        public NavigationMesh()
        {
            nodeSet = new List<MeshNode>();
        }

        /// <summary>
        /// Returns the first MeshNode containing the point passed.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public MeshNode FindEnclosingMeshNode(Vector2 point)
        {
            // Returns the first match in insertion order, so overlapping polygons resolve to the
            // earliest added node.
            foreach (MeshNode node in nodeSet)
            {
                if (node.Polygon.ContainsPoint(point))
                    return node;
            }
            // Callers must pass a point inside some polygon; positions off the mesh throw.
            throw new ArgumentException("point must be inside a polygon mesh.");
        }
        
        /// <summary>
        /// Falls back to the node at WorldRules.RandomPathGoalIndex instead of throwing, so goals
        /// off the mesh still resolve.
        /// </summary>
        public MeshNode FindEnclosingMeshNode2(Vector2 point)
        {
            foreach (MeshNode node in nodeSet)
            {
                if (node.Polygon.ContainsPoint(point))
                    return node;
            }
            return nodeSet[WorldRules.RandomPathGoalIndex];
        }

        /// <summary>
        /// The rectangle is rotated around its top-left corner, so the 6-pixel-thick line starts at
        /// start and extends to the side.
        /// </summary>
        private void DrawLine(Texture2D blankTexture, SpriteBatch sb, Vector2 start, Vector2 end, Color color)
        {
            Vector2 edge = end - start;
            float angle = (float)Math.Atan2(edge.Y, edge.X);

            sb.Draw(blankTexture,
                new Rectangle(
                    (int)start.X,
                    (int)start.Y,
                    (int)edge.Length(), 
                    6),
                null,
                color,
                angle,     
                new Vector2(0, 0), 
                SpriteEffects.None, 0);
        }
        
        public void DrawNodeBoundaries(SpriteBatch sb, Texture2D blankTexture, SpriteFont font)
        {
            int count = 0;
            foreach (var item in nodeSet)
            {
                // Cycles through ShipColors 0, 2, 4, 6, 8.
                Color c = Ship.ShipColors[(count * 2)%10];
                for (int i = 0; i < item.Boundaries.Count; i++)
                {
                    // The centroid uses four points, so every node polygon must have at least four
                    // points.
                    Vector2 midpoint = Vector2.Zero;
                    midpoint.X = (item.Polygon.Points[0].X + item.Polygon.Points[1].X + item.Polygon.Points[2].X + item.Polygon.Points[3].X) / 4.0f;
                    midpoint.Y = (item.Polygon.Points[0].Y + item.Polygon.Points[1].Y + item.Polygon.Points[2].Y + item.Polygon.Points[3].Y) / 4.0f;
      
                    int inset = 4;
                    Vector2 offsetA = Vector2.Zero;
                    Vector2 offsetB = Vector2.Zero;
                    // Pushes each boundary end 4 pixels toward the centroid so the lines of two
                    // neighboring nodes do not overlap.
                    offsetA.X = (midpoint.X > item.Boundaries[i].A.X) ? inset : -inset;
                    offsetA.Y = (midpoint.Y > item.Boundaries[i].A.Y) ? inset : -inset;
                    
                    offsetB.X = (midpoint.X > item.Boundaries[i].B.X) ? inset : -inset;
                    offsetB.Y = (midpoint.Y > item.Boundaries[i].B.Y) ? inset : -inset;

                    DrawLine(blankTexture, sb,
                             item.Boundaries[i].A + offsetA,
                             item.Boundaries[i].B + offsetB, c);
                    sb.DrawString(font, "Nd:" + count + " Bd:" + item.Boundaries.Count + " Nbrs:" + item.Neighbors.Count, midpoint, c,0,Vector2.Zero, .5f, SpriteEffects.None, 0);
                }
                count++;
            }
        }

        /// <summary>
        /// Adds a new node to the mesh.
        /// </summary>
        /// <param name="node">Mesh node to add. Must be non-null</param>
        public void AddNode(MeshNode node)
        {
            nodeSet.Add(node);
        }

        /// <summary>
        /// Adds a set of nodes to the mesh.
        /// </summary>
        /// <param name="nodes"></param>
        public void AddNodes(params MeshNode[] nodes)
        {
            foreach (var item in nodes)
            {
                nodeSet.Add(item);
            }
        }

        /// <summary>
        /// Links both ways and appends neighbor and boundary together, keeping their list positions
        /// aligned on both nodes.
        /// </summary>
        public void AddConnection(MeshNode from, MeshNode to, Boundary boundary)
        {
            from.Neighbors.Add(to);
            to.Neighbors.Add(from);
            from.Boundaries.Add(boundary);
            to.Boundaries.Add(boundary);   
        }

        /// <summary>
        /// Connects 'from' and 'to' both ways, by means of sharing a Boundary
        /// between the Polygon of from to the Polygon of 'to'.
        /// This method will search for a Boundary in the Polygon of 'from' that is compatible with the Polygon
        /// of 'to'.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public void AddConnection(MeshNode from, MeshNode to)
        {
            Boundary toBoundary;
            // Nodes are linked only if a shared boundary is found; otherwise nothing changes.
            if (from.Polygon.FindBoundary2(to.Polygon, out toBoundary))
            {
                AddConnection(from, to, toBoundary);
            }
        }
    }
}
