using System.Collections.Generic;
using Microsoft.Xna.Framework;
using DalvaVo;
using Xunit;

namespace Tests
{
    public class AITests
    {
        static MeshNode Square(NavigationMesh mesh, int index, float x, float y)
        {
            MeshNode node = new MeshNode(new Polygon(new Vector2(x, y), new Vector2(x, y + 100),
                new Vector2(x + 100, y + 100), new Vector2(x + 100, y)), index);
            mesh.AddNode(node);
            return node;
        }

        [Fact]
        public void FindPathTakesTheShorterWayAndNoneToAnUnlinkedNode()
        {
            // A ring of squares around an empty middle: from a to c the short way passes b,
            // the long way passes d, e and f.
            NavigationMesh mesh = new NavigationMesh();
            MeshNode a = Square(mesh, 0, 0, 0), b = Square(mesh, 1, 100, 0), c = Square(mesh, 2, 200, 0);
            MeshNode d = Square(mesh, 3, 0, 100), e = Square(mesh, 4, 100, 200), f = Square(mesh, 5, 200, 100);
            MeshNode lone = Square(mesh, 6, 500, 500);
            mesh.AddConnection(a, b);
            mesh.AddConnection(b, c);
            mesh.AddConnection(a, d, Boundary.Empty);
            mesh.AddConnection(d, e, Boundary.Empty);
            mesh.AddConnection(e, f, Boundary.Empty);
            mesh.AddConnection(f, c, Boundary.Empty);

            AStar aStar = new AStar(new EuclideanPathHeuristic());

            Assert.Equal(new List<MeshNode> { a, b, c }, aStar.FindPath(a, c));
            Assert.Null(aStar.FindPath(a, lone));
        }
    }
}
