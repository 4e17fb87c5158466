using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DalvaVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// One MonoGame Game per process, and Storage, XnaNetwork and the sessions are shared: the test
// classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The game, running in its own thread as the start command runs it (needs a display:
    /// xvfb-run). Tests act on it between frames, and press keys by handing the screen that has
    /// the focus an InputState, as the ScreenManager does.
    /// </summary>
    public class GameFixture : IDisposable
    {
        readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();
        readonly Thread thread;
        Exception failure;

        public DalvaVo.DalvaVo Game { get; private set; }
        public ScreenManager Screens { get; private set; }

        /// <summary>
        /// The screens on the first frame drawn.
        /// </summary>
        public GameScreen[] FirstScreens { get; private set; }

        class Driver : GameComponent
        {
            readonly GameFixture fixture;

            public Driver(Game game, GameFixture fixture) : base(game) { this.fixture = fixture; }

            public override void Update(GameTime gameTime)
            {
                Action action;
                while (fixture.actions.TryDequeue(out action))
                    action();
            }
        }

        public GameFixture()
        {
            StorageDevice.RootDirectory = Path.Combine(Path.GetTempPath(), "DalvaVoTests" + Environment.ProcessId);
            ManualResetEventSlim started = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                try
                {
                    Game = new DalvaVo.DalvaVo();
                    Game.Components.Add(new Driver(Game, this));
                    Game.Run();
                }
                catch (Exception e)
                {
                    failure = e;
                    started.Set();
                }
            });
            thread.Start();
            actions.Enqueue(() =>
            {
                Screens = Game.Components.OfType<ScreenManager>().Single();
                FirstScreens = Screens.GetScreens();
                started.Set();
            });
            started.Wait(TimeSpan.FromSeconds(60));
            Assert.Null(failure);
        }

        /// <summary>
        /// Runs f on the game's thread between two updates.
        /// </summary>
        public T Get<T>(Func<T> f)
        {
            T result = default(T);
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            actions.Enqueue(() =>
            {
                try { result = f(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            if (!done.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("The game stopped running." + failure);
            if (error != null)
                throw new TargetInvocationException(error);
            return result;
        }

        public void Do(Action a)
        {
            Get(() => { a(); return 0; });
        }

        /// <summary>
        /// Waits, frame by frame, until the condition holds.
        /// </summary>
        public void WaitFor(Func<bool> condition, double seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Get(condition))
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Waited in vain; screens: " + string.Join(", ", Get(() => Screens.GetScreens().Select(s => s.GetType().Name))));
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// The screen that gets the input: the topmost one on or coming on.
        /// </summary>
        GameScreen Top()
        {
            return Screens.GetScreens().LastOrDefault(s =>
                s.ScreenState == ScreenState.TransitionOn || s.ScreenState == ScreenState.Active);
        }

        public GameScreen Focused()
        {
            return Get(Top);
        }

        public T WaitForFocus<T>() where T : GameScreen
        {
            WaitFor(() => Top() is T);
            return (T)Focused();
        }

        public void Press(Keys key)
        {
            Do(() =>
            {
                InputState input = new InputState();
                input.CurrentKeyboardState = new KeyboardState(key);
                Top().HandleInput(input);
            });
            // A frame between two presses, as between two key strokes.
            Get(() => 0);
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
            int target = Get(() => Entries(menu).IndexOf(entry));
            Assert.True(target >= 0, entry + " is not in " + string.Join(", ", Get(() => Entries(menu).ToArray())));
            while (Get(() => (int)selected.GetValue(menu)) != target)
                Press(Get(() => (int)selected.GetValue(menu)) < target ? Keys.Down : Keys.Up);
            Press(Keys.Enter);
        }

        public void Dispose()
        {
            actions.Enqueue(() => Game.Exit());
            thread.Join(TimeSpan.FromSeconds(30));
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
