using System;
using Xunit;

// The game keeps its state in statics (WorldRules, CollisionManager, the signed-in gamers), so
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One real game for the tests that need a GraphicsDevice and the built content (under
    /// Xvfb where there is no display): they join the "Game" collection.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public global::DalvaVo.DalvaVo Game { get; private set; }

        public GameFixture()
        {
            Game = new global::DalvaVo.DalvaVo();
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
