using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DalvaVo;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// The game keeps its state in statics (WorldRules, CollisionManager, the signed-in gamers), so
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One real game for the tests that need a GraphicsDevice and the built content (under
    /// Xvfb where there is no display): they join the "Game" collection. The game moves on only
    /// when a test runs frames; tests press keys by handing the screen that has the focus an
    /// InputState, as the ScreenManager does.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public global::DalvaVo.DalvaVo Game { get; private set; }
        public ScreenManager Screens { get; private set; }

        /// <summary>
        /// The screens after the first frame.
        /// </summary>
        public GameScreen[] FirstScreens { get; private set; }

        public GameFixture()
        {
            StorageDevice.RootDirectory = Path.Combine(Path.GetTempPath(), "DalvaVoTests" + Environment.ProcessId);
            Game = new global::DalvaVo.DalvaVo();
            Game.RunOneFrame();
            Screens = Game.Components.OfType<ScreenManager>().Single();
            FirstScreens = Screens.GetScreens();
        }

        /// <summary>
        /// Runs frames until the condition holds.
        /// </summary>
        public void WaitFor(Func<bool> condition, double seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Waited in vain; screens: " + string.Join(", ", Screens.GetScreens().Select(s => s.GetType().Name)));
                Game.RunOneFrame();
            }
        }

        /// <summary>
        /// The screen that gets the input: the topmost one on or coming on.
        /// </summary>
        public GameScreen Focused()
        {
            return Screens.GetScreens().LastOrDefault(s =>
                s.ScreenState == ScreenState.TransitionOn || s.ScreenState == ScreenState.Active);
        }

        public T WaitForFocus<T>() where T : GameScreen
        {
            WaitFor(() => Focused() is T);
            return (T)Focused();
        }

        /// <summary>
        /// A key stroke, then a frame.
        /// </summary>
        public void Press(Keys key)
        {
            InputState input = new InputState();
            input.CurrentKeyboardState = new KeyboardState(key);
            Focused().HandleInput(input);
            Game.RunOneFrame();
        }

        public static IList<string> Entries(MenuScreen menu)
        {
            return (IList<string>)typeof(MenuScreen).GetProperty("MenuEntries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
        }

        /// <summary>
        /// Moves the focused menu's highlight to the entry and selects it.
        /// </summary>
        public void Select(string entry)
        {
            MenuScreen menu = (MenuScreen)Focused();
            FieldInfo selected = typeof(MenuScreen).GetField("selectedEntry", BindingFlags.NonPublic | BindingFlags.Instance);
            int target = Entries(menu).IndexOf(entry);
            Assert.True(target >= 0, entry + " is not in " + string.Join(", ", Entries(menu)));
            while ((int)selected.GetValue(menu) != target)
                Press((int)selected.GetValue(menu) < target ? Keys.Down : Keys.Up);
            Press(Keys.Enter);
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

    /// <summary>
    /// Runs a class's tests in the order of their names.
    /// </summary>
    public class ByNameOrderer : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name);
        }
    }
}
