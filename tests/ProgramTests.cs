/*
 * End-to-end tests of the running game, driven through GameFixture: keys are pressed, menu entries
 * are selected, and each test waits for a given screen to take focus. One game instance is shared
 * by the whole collection, and ByNameOrderer runs the tests in name order, so T1 meets the splash
 * and later tests find a signed-in gamer and earlier progress. Each test ends by returning to the
 * main menu, which is where the next test starts. Trial mode is switched off only inside try
 * blocks whose finally switches it back on, and several tests reach private fields and methods
 * through reflection to set up states that input alone can't reach.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DalvaVo;
using Highscores2;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The game as the start command runs it, driven through its screens. The tests follow one
    /// another in the order of their names, each from the main menu back to it.
    /// </summary>
    [Collection("Game")]
    [TestCaseOrderer("Tests.ByNameOrderer", "Tests")]
    public class ProgramTests
    {
        /// <summary>
        /// The shared running game, handed in for each test by the "Game" collection.
        /// </summary>
        readonly GameFixture game;

        public ProgramTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// From the splash, or from a menu opened over the main menu, to the main menu.
        /// </summary>
        MainMenuScreen MainMenu()
        {
            // Only the first run meets the splash; later tests begin on the main menu or a screen
            // over it and go straight to the wait.
            if (game.Focused() is SplashMenuScreen)
            {
                game.Press(Keys.Enter);
                // The trailer plays over the main menu once.
                game.WaitForFocus<VideoMessageBox>();
                // Escape closes the trailer, which uncovers the main menu.
                game.Press(Keys.Escape);
            }
            return game.WaitForFocus<MainMenuScreen>();
        }

        MainMenuScreen SignedInMainMenu()
        {
            MainMenuScreen menu = MainMenu();
            // Signs in only when nobody is, then waits until the menu lists its signed-in entries.
            if (Gamer.SignedInGamers.Count == 0)
                game.Select("Sign In");
            game.WaitFor(() => GameFixture.Entries(menu).Contains("Local Network Multiplayer"));
            return menu;
        }

        [Fact]
        public void T1_TheGameStartsOnTheSplashThenTheMainMenu()
        {
            // The first two screens added at start are the background and the splash.
            Assert.IsType<BackgroundScreen>(game.FirstScreens[0]);
            Assert.IsType<SplashMenuScreen>(game.FirstScreens[1]);

            MainMenu();
        }

        [Fact]
        public void T2_SigningInListsTheSignedInMenu()
        {
            MainMenuScreen menu = MainMenu();
            // Before sign-in, the menu offers only Sign In and Exit, once its entries have been
            // built.
            if (Gamer.SignedInGamers.Count == 0)
            {
                game.WaitFor(() => GameFixture.Entries(menu).Contains("Sign In"));
                Assert.Equal(new[] { "Sign In", "Exit" }, GameFixture.Entries(menu).ToArray());
            }

            SignedInMainMenu();

            // After sign-in, the entries after the first are compared; the first is left out.
            Assert.Equal(new[] { "XBOX LIVE Multiplayer", "Local Network Multiplayer", "Progress",
                                 "Options", "Credits", "Briefing", "Get More", "Exit" },
                         GameFixture.Entries(menu).Skip(1).ToArray());
        }

        [Fact]
        public void T3_ATrainingMissionStartsFromTheLobbyAndEndsBackInIt()
        {
            MainMenuScreen menu = SignedInMainMenu();
            // The first entry leads here to the single-player menu.
            game.Select(GameFixture.Entries(menu)[0]);
            SinglePlayMenuScreen singlePlay = game.WaitForFocus<SinglePlayMenuScreen>();
            game.WaitFor(() => GameFixture.Entries(singlePlay).Contains("Play Now"));
            game.Select("Play Now");
            SPLobbyScreen lobby = game.WaitForFocus<SPLobbyScreen>();
            // The lobby is ready once its first entry starts with "X-Begin", which is the cue to
            // press X.
            game.WaitFor(() => GameFixture.Entries(lobby)[0].StartsWith("X-Begin"));
            // Unlocked mission count before play, to check that winning adds exactly one.
            int missions = DalvaVo.DalvaVo._achievementManager.CountUnlockedItems(AchievementType.Missions);

            game.Press(Keys.X);
            game.WaitFor(() => game.Screens.GetScreens().OfType<GameplayScreen>().Any() && World.localShips[0] != null);
            // The mission stands still while the quit box is up, and goes on when it is cancelled.
            game.Press(Keys.Escape);
            game.WaitForFocus<MessageBoxScreen>();
            // The remaining time is read while the quit box is up and checked again after 1.5
            // seconds of real time; it must not change while paused.
            int seconds = WorldRules.secondsRemaining;
            System.DateTime later = System.DateTime.Now.AddSeconds(1.5);
            game.WaitFor(() => System.DateTime.Now > later);
            Assert.Equal(seconds, WorldRules.secondsRemaining);
            game.Press(Keys.Escape);
            // Cancelling the box lets the clock count down again.
            game.WaitFor(() => WorldRules.secondsRemaining < seconds);
            // The local player reaches the kills the mission asks for.
            World.localShips[0].Score = WorldRules.KillsRequired;

            // Waits up to 15 for the gameplay screen to leave once the kill target is met.
            game.WaitFor(() => !game.Screens.GetScreens().OfType<GameplayScreen>().Any(), 15);
            game.WaitForFocus<SPLobbyScreen>();
            string gamertag = Gamer.SignedInGamers[WorldRules.controllingPlayer].Gamertag;
            Assert.Equal(missions + 1, DalvaVo.DalvaVo._achievementManager.CountUnlockedItems(AchievementType.Missions));
            // The mission win is stored as a Missions progress record whose score is the new
            // unlocked count.
            Assert.Contains(Storage.Instance.QueryGamerProgress(gamertag, null, null, null, 20),
                            h => h.Note == "Missions" && h.Score == missions + 1);

            game.Press(Keys.Escape);
            game.WaitForFocus<MessageBoxScreen>();
            // Enter confirms the box raised by Escape, leaving the lobby for the single-player
            // menu.
            game.Press(Keys.Enter);
            game.WaitForFocus<SinglePlayMenuScreen>();
            game.Press(Keys.Escape);
            MainMenu();
        }

        [Fact]
        public void T4_ASystemLinkSessionIsHostedAndItsLobbyStartsAGame()
        {
            SignedInMainMenu();
            game.Select("Local Network Multiplayer");
            LocalNetworkPlayMenuScreen network = game.WaitForFocus<LocalNetworkPlayMenuScreen>();
            game.WaitFor(() => GameFixture.Entries(network).Contains("Host System Link Session"));
            game.Select("Host System Link Session");
            LobbyScreen lobby = game.WaitForFocus<LobbyScreen>();
            // The host's lobby is ready when its first entry reads "X-Ready".
            game.WaitFor(() => GameFixture.Entries(lobby)[0] == "X-Ready");
            Assert.Equal(Microsoft.Xna.Framework.Net.NetworkSessionType.SystemLink, lobby.NetworkSession.SessionType);

            // The top scorer wins, and the lobby takes over again.
            game.Press(Keys.X);
            game.WaitFor(() => game.Focused() is GameplayScreen && World.localShips[0] != null);
            World.localShips[0].Score = WorldRules.KillsRequired;
            game.WaitFor(() => game.Screens.GetScreens().OfType<InPlayMessageScreen>().Any());
            // The win message is read from the private message field of the newest
            // InPlayMessageScreen and must name the controlling gamer.
            Assert.Equal(Gamer.SignedInGamers[WorldRules.controllingPlayer].Gamertag + " Wins",
                         typeof(InPlayMessageScreen).GetField("message", BindingFlags.NonPublic | BindingFlags.Instance)
                             .GetValue(game.Screens.GetScreens().OfType<InPlayMessageScreen>().Last()));
            game.WaitForFocus<LobbyScreen>();
            game.WaitFor(() => GameFixture.Entries(lobby)[0] == "X-Ready");

            game.Press(Keys.X);
            game.WaitForFocus<GameplayScreen>();

            // Quitting the game leaves the session and its lobby.
            game.Press(Keys.Escape);
            game.WaitForFocus<MessageBoxScreen>();
            game.Press(Keys.Enter);
            game.WaitForFocus<LocalNetworkPlayMenuScreen>();
            // Confirming the quit disposes the session, so the lobby no longer holds one.
            Assert.Null(lobby.NetworkSession);
            game.Press(Keys.Escape);
            MainMenu();
        }

        [Fact]
        public void T5_TheTrialGateHoldsOnLiveMultiplayerAndGetMore()
        {
            SignedInMainMenu();
            // The game runs in trial mode here; the finally block below restores it for the tests
            // that follow.
            Assert.True(Guide.IsTrialMode);

            game.Select("XBOX LIVE Multiplayer");
            // In trial mode the Live entry opens nothing: focus stays on the main menu and no Live
            // menu is pushed.
            Assert.IsType<MainMenuScreen>(game.Focused());
            Assert.Empty(game.Screens.GetScreens().OfType<LiveNetworkPlayMenuScreen>().ToArray());

            game.Select("Get More");
            game.WaitForFocus<PurchaseScreenVideoMessageBox>();
            game.Press(Keys.Escape);
            MainMenu();

            // The full game offers codes, and a code not made for this gamer unlocks nothing.
            Guide.SimulateTrialMode = false;
            try
            {
                // Unlocked ships before trying the code, to show that the wrong code changes
                // nothing.
                int ships = DalvaVo.DalvaVo._achievementManager.CountUnlockedItems(AchievementType.Ships);
                game.Select("Get More");
                game.WaitForFocus<GameCodesMenuScreen>();
                // These keys type a code that isn't the one made for this gamer, so Unlock All
                // Ships only shows a message box.
                game.Press(Keys.D0);
                game.Press(Keys.B);
                game.Select("Unlock All Ships");
                game.WaitForFocus<MessageBoxScreen>();
                Assert.Equal(ships, DalvaVo.DalvaVo._achievementManager.CountUnlockedItems(AchievementType.Ships));
                game.Press(Keys.Enter);
                game.WaitForFocus<GameCodesMenuScreen>();
                game.Press(Keys.Escape);
                MainMenu();
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void T6_OptionsChangesTheVolumes()
        {
            SignedInMainMenu();
            game.Select("Options");
            OptionsMenuScreen options = game.WaitForFocus<OptionsMenuScreen>();
            // Waits until the two volume entries exist; the first sets music volume and the second
            // sound effects.
            game.WaitFor(() => GameFixture.Entries(options).Count == 2);
            float music = WorldRules.MusicVolume;
            float sfx = WorldRules.SFXVolume;

            game.Select(GameFixture.Entries(options)[0]);
            game.Select(GameFixture.Entries(options)[1]);

            // Each step is a tenth, and past full volume comes silence.
            Assert.Equal(music >= 0.95f ? 0f : music + 0.1f, WorldRules.MusicVolume, 3);
            Assert.Equal(WorldRules.MusicVolume, MediaPlayer.Volume, 3);
            Assert.Equal(sfx >= 0.95f ? 0f : sfx + 0.1f, WorldRules.SFXVolume, 3);
            game.Press(Keys.Escape);
            MainMenu();
        }

        [Fact]
        public void T7_TheProgressScreenShowsTheStoredRecords()
        {
            SignedInMainMenu();
            string gamertag = Gamer.SignedInGamers[WorldRules.controllingPlayer].Gamertag;
            // Progress data is added for the signed-in gamer and saved, then the loaded records
            // are cleared, so the screen has to read them back from storage.
            HighScoreScreen.AddProgressData(gamertag, 1, 42, 3, 7, 0, 0, 0);
            Storage.Instance.StartSaving();
            Storage.Instance.ClearLoaded();

            game.Select("Progress");
            HighScoreScreen progress = game.WaitForFocus<HighScoreScreen>();
            FieldInfo texts = typeof(HighScoreScreen).GetField("hiscoreText", BindingFlags.NonPublic | BindingFlags.Instance);
            // The private hiscoreText list is polled until "7/30" appears; "42" must be in the
            // same list.
            game.WaitFor(() => ((List<Text>)texts.GetValue(progress)).Any(t => t.Str == "7/30"));
            Assert.Contains(((List<Text>)texts.GetValue(progress)).ToArray(), t => t.Str == "42");

            // B closes it once its four seconds of loading are over, and it is accepted once.
            int accepted = 0;
            progress.Accepted += (sender, e) => accepted++;
            // The screen may still be loading when B is pressed; MainMenu waits until focus is
            // back, and only one Accepted event may be counted.
            game.Press(Keys.B);
            MainMenu();
            game.WaitFor(() => !game.Screens.GetScreens().Contains(progress));
            Assert.Equal(1, accepted);
        }

        [Fact]
        public void T8_AnAchievementUnlocksAtItsCountAndIsKeptForTheGamer()
        {
            SignedInMainMenu();
            AchievementManager achievements = DalvaVo.DalvaVo._achievementManager;
            int ships = achievements.CountUnlockedItems(AchievementType.Ships);
            int next = achievements.GetNextAchievementValue(AchievementType.Ships);

            // Ship events are raised until one short of the next threshold; the unlocked count
            // must not change until the final event.
            while (WorldRules.currentGamerProgress.ships < next - 1)
                achievements.RegisterEvent(AchievementType.Ships);
            Assert.Equal(ships, achievements.CountUnlockedItems(AchievementType.Ships));
            achievements.RegisterEvent(AchievementType.Ships);
            Assert.Equal(ships + 1, achievements.CountUnlockedItems(AchievementType.Ships));
            // Crossing the threshold shows an in-play message.
            game.WaitForFocus<InPlayMessageScreen>();

            SignedInGamer gamer = Gamer.SignedInGamers[WorldRules.controllingPlayer];
            achievements.SaveAchievementValues(gamer);
            // Progress is reset between save and load, so the unlocked count that remains comes
            // from what was saved.
            WorldRules.currentGamerProgress = new XBLIGProgress();
            achievements.LoadAchievementValues(gamer);
            Assert.Equal(ships + 1, achievements.CountUnlockedItems(AchievementType.Ships));
            MainMenuScreen menu = MainMenu();

            // Everyone signs out, through the Guide; the next sign-in loads the stored progress.
            int shipEvents = WorldRules.currentGamerProgress.ships;
            ((IList<SignedInGamer>)typeof(ReadOnlyCollection<SignedInGamer>).GetProperty("Items", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(Gamer.SignedInGamers)).Clear();
            game.WaitFor(() => GameFixture.Entries(menu).Contains("Sign In"));
            // Progress is reset again; signing back in must restore the ship count saved for this
            // gamer.
            WorldRules.currentGamerProgress = new XBLIGProgress();
            SignedInMainMenu();
            Assert.Equal(shipEvents, WorldRules.currentGamerProgress.ships);
        }

        [Fact]
        public void T9_1_PromptsWaitForTheUserAndAVideoAskedToLoopPlaysOn()
        {
            SignedInMainMenu();
            InPlayMessageScreen prompt = new InPlayMessageScreen("Ready?", false, "Accept", "Cancel");
            game.Screens.AddScreen(prompt);
            // Ten frames pass with no input, and the prompt must still hold focus.
            for (int i = 0; i < 10; i++)
                game.Game.RunOneFrame();
            Assert.Same(prompt, game.Focused());
            game.Press(Keys.Enter);
            MainMenu();

            // A box without an accept text draws no button for it.
            game.Screens.AddScreen(new MessageBoxScreen("Ready?", false, "", "Cancel"));
            game.Game.RunOneFrame();
            game.Press(Keys.Escape);
            MainMenu();

            foreach (GameScreen box in new GameScreen[] { new VideoMessageBox("Briefing", "DanielsVVLBR", false, true),
                                                          new PurchaseScreenVideoMessageBox("Offer", "PurchaseTrailer03", false, true) })
            {
                game.Screens.AddScreen(box);
                // The private video is replaced by one lasting 50 ms, and 0.3 seconds are waited;
                // the player must still be Playing, because the box was asked to loop.
                box.GetType().GetField("video", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(box, new DalvaVo.Video { Duration = System.TimeSpan.FromMilliseconds(50) });
                System.DateTime later = System.DateTime.Now.AddSeconds(0.3);
                game.WaitFor(() => System.DateTime.Now > later);
                DalvaVo.VideoPlayer player = (DalvaVo.VideoPlayer)box.GetType().GetField("vidPlayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                Assert.Equal(MediaState.Playing, player.State);
                game.Press(Keys.Escape);
                MainMenu();
            }
        }

        /// <summary>
        /// A menu that replaces its entries with a shorter list, as the network menus do.
        /// </summary>
        class ShrinkingMenu : MenuScreen
        {
            /// <summary>
            /// Index passed to the last selection, or -1 if nothing was selected.
            /// </summary>
            public int Selected = -1;

            public ShrinkingMenu()
            {
                MenuEntries.Add("One");
                MenuEntries.Add("Two");
                MenuEntries.Add("Three");
            }

            public void Shrink()
            {
                // All entries are replaced by one, so any selection index above 0 no longer points
                // at an entry.
                MenuEntries.Clear();
                MenuEntries.Add("Only");
            }

            protected override void OnSelectEntry(int entryIndex)
            {
                Selected = entryIndex;
            }

            protected override void OnCancel()
            {
                ExitScreen();
            }
        }

        [Fact]
        public void T9_2_AMenuWhoseEntriesShrinkSelectsAnEntryItHolds()
        {
            MainMenu();
            ShrinkingMenu menu = new ShrinkingMenu();
            game.Screens.AddScreen(menu);
            // Up is pressed before the list shrinks; Enter afterwards must select index 0, the
            // only entry left.
            game.Press(Keys.Up);
            menu.Shrink();
            game.Press(Keys.Enter);
            Assert.Equal(0, menu.Selected);
            game.Press(Keys.Escape);
            MainMenu();
        }

        [Fact]
        public void T9_3_ALoadingScreenGivesWayToTheScreenItLoads()
        {
            MainMenu();
            MainMenuScreen loaded = new MainMenuScreen();
            // The loaded screen is itself a main menu, so MainMenu finds it once the loading
            // screen gives way.
            LoadingScreen.Load(game.Screens, false, loaded);
            game.WaitFor(() => game.Screens.GetScreens().Contains(loaded));
            MainMenu();
        }

        /// <summary>
        /// A session update that fails on the network leaves the lobby without its session: it
        /// updates and draws on, until the session's end closes it.
        /// </summary>
        void LoseTheSession(GameScreen lobby)
        {
            // The lobby's private networkSession is set to null, and one frame runs so the lobby
            // updates and draws without a session. Disposing the session then ends it, which
            // closes the lobby.
            FieldInfo field = lobby.GetType().GetField("networkSession", BindingFlags.NonPublic | BindingFlags.Instance);
            NetworkSession session = (NetworkSession)field.GetValue(lobby);
            field.SetValue(lobby, null);
            game.Game.RunOneFrame();
            session.Dispose();
        }

        [Fact]
        public void T9_4_ALobbyThatLosesItsSessionGivesWayToItsMenu()
        {
            MainMenuScreen menu = SignedInMainMenu();
            game.Select(GameFixture.Entries(menu)[0]);
            SinglePlayMenuScreen singlePlay = game.WaitForFocus<SinglePlayMenuScreen>();
            game.WaitFor(() => GameFixture.Entries(singlePlay).Contains("Play Now"));
            game.Select("Play Now");
            // The single-player lobby falls back to its single-player menu.
            LoseTheSession(game.WaitForFocus<SPLobbyScreen>());
            game.WaitForFocus<SinglePlayMenuScreen>();
            game.Press(Keys.Escape);

            SignedInMainMenu();
            game.Select("Local Network Multiplayer");
            LocalNetworkPlayMenuScreen network = game.WaitForFocus<LocalNetworkPlayMenuScreen>();
            game.WaitFor(() => GameFixture.Entries(network).Contains("Host System Link Session"));
            game.Select("Host System Link Session");
            // The system-link lobby falls back to the local network menu.
            LoseTheSession(game.WaitForFocus<LobbyScreen>());
            game.WaitForFocus<LocalNetworkPlayMenuScreen>();
            game.Press(Keys.Escape);
            MainMenu();
        }

        [Fact]
        public void T9_5_AQuickMatchSearchThatFailsOnTheNetworkShowsAMessage()
        {
            SignedInMainMenu();
            // Trial mode is off so the Live menu opens; the finally block turns it back on.
            Guide.SimulateTrialMode = false;
            try
            {
                game.Select("XBOX LIVE Multiplayer");
                LiveNetworkPlayMenuScreen live = game.WaitForFocus<LiveNetworkPlayMenuScreen>();
                // A search task that has already failed with a NetworkException is handed to the
                // private completion handler, as a failed quick-match search would be.
                TaskCompletionSource<AvailableNetworkSessionCollection> search = new TaskCompletionSource<AvailableNetworkSessionCollection>();
                search.SetException(new NetworkException("The network is down."));
                typeof(LiveNetworkPlayMenuScreen).GetMethod("QuickMatchSearchCompleted", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(live, new object[] { null, new OperationCompletedEventArgs(search.Task) });
                // The failure is reported in a message box, and Enter returns to the Live menu.
                game.WaitForFocus<MessageBoxScreen>();
                game.Press(Keys.Enter);
                game.WaitForFocus<LiveNetworkPlayMenuScreen>();
                game.Press(Keys.Escape);
                MainMenu();
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }
    }
}
