/*
 * Checks every map in SPLobbyScreen.playFields. Building the arena must give barriers and free
 * rectangles whose areas add up to the map's, with no barrier overlapping free space. It must also
 * give a navigation mesh with one node per free rectangle, where every node can be reached from
 * the first. A second test checks Polygon's area, centroid, line test, equality and hash code on
 * small hand-made shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using DalvaVo;
using Xunit;

namespace Tests
{
    [Collection("Game")]
    public class ArenaTests
    {
        readonly Game game;

        public ArenaTests(GameFixture fixture)
        {
            game = fixture.Game;
        }

        /// <summary>
        /// Sums width times height, so a region covered twice would count twice.
        /// </summary>
        static int Area(IEnumerable<Rectangle> rectangles)
        {
            return rectangles.Sum(r => r.Width * r.Height);
        }

        [Fact]
        public void EachArenaMapBuildsBarriersFreeSpaceAndAConnectedNavigationMesh()
        {
            Guide.ShowSignIn(1, false);
            // One signed-in gamer in a local session of up to two, reused for every map.
            NetworkSession session = NetworkSession.EndCreate(NetworkSession.BeginCreate(
                NetworkSessionType.Local, Gamer.SignedInGamers, 2, 0, null, null, null));

            foreach (string playField in SPLobbyScreen.playFields)
            {
                World world = new World(game.GraphicsDevice, game.Content, session, playField);
                // Only the arena is built here; no gameplay graphics are loaded and no world is
                // generated.
                world.buildArena(game.Content);

                // Every tile of the map is either barrier or free space, and none is both.
                List<Rectangle> barriers = CollisionManager.Barriers, free = CollisionManager.FreeSpaceRectangles;
                Assert.NotEmpty(barriers);
                Assert.NotEmpty(free);
                Assert.Equal(World.dimensions.Width * World.dimensions.Height, Area(barriers) + Area(free));
                Assert.DoesNotContain(barriers, b => free.Any(f => f.Intersects(b)));

                // One mesh node per free rectangle, within WorldRules.PlannedPaths, all reachable
                // from the first.
                IList<MeshNode> nodes = world.NavigationMesh.Meshes;
                Assert.Equal(free.Count, nodes.Count);
                // Node Index values address PlannedPaths, so a map may not have more nodes than
                // the table's first dimension.
                Assert.True(nodes.Count <= WorldRules.PlannedPaths.GetLength(0), playField);
                // A breadth-first search from the first node over Neighbors; reaching every node
                // shows the mesh is connected. The map's name goes into each failure message.
                HashSet<MeshNode> reached = new HashSet<MeshNode> { nodes[0] };
                Queue<MeshNode> open = new Queue<MeshNode>(reached);
                while (open.Count > 0)
                    foreach (MeshNode next in open.Dequeue().Neighbors)
                        if (reached.Add(next))
                            open.Enqueue(next);
                Assert.True(nodes.Count == reached.Count, playField);
            }
        }

        [Fact]
        public void APolygonClosesOnItsFirstPointAndEqualsOnlyThePolygonOfItsPoints()
        {
            // A 2 by 2 square from (10,10), so its area is 4 and its centroid (11,11).
            Polygon square = new Polygon(new Vector2(10, 10), new Vector2(12, 10), new Vector2(12, 12), new Vector2(10, 12));
            Assert.Equal(4f, square.Area);
            Assert.Equal(new Vector2(11, 11), square.Centroid);

            // The line through (0,0) and (2,0) is taken as unbounded: (11,0) lies past the end
            // point and still counts, while points 5 above or below it do not.
            Assert.True(square.IsPointOnLine(new Vector2(11, 0), Vector2.Zero, new Vector2(2, 0)));
            Assert.False(square.IsPointOnLine(new Vector2(1, 5), Vector2.Zero, new Vector2(2, 0)));
            Assert.False(square.IsPointOnLine(new Vector2(1, -5), Vector2.Zero, new Vector2(2, 0)));

            // The same four points in another order equal the square and hash alike. The triangle
            // shares three of them and is unequal in both directions.
            Polygon sameSquare = new Polygon(new Vector2(12, 12), new Vector2(12, 10), new Vector2(10, 10), new Vector2(10, 12));
            Polygon triangle = new Polygon(new Vector2(10, 10), new Vector2(10, 12), new Vector2(12, 12));
            Assert.True(square.Equals(sameSquare));
            Assert.Equal(square.GetHashCode(), sameSquare.GetHashCode());
            Assert.False(triangle.Equals(square));
            Assert.False(square.Equals(triangle));
        }
    }
}
