using System;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One real game for the tests that need a GraphicsDevice and the built content (under
    /// Xvfb where there is no display). Tests that use it, or the game's static state, join the
    /// "Game" collection, so they run one at a time.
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
