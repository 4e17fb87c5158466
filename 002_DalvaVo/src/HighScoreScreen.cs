/*
 * Shows the controlling signed-in gamer's progress: gamertag, missions out of 30, kills, a rank
 * level, title and icon, and rows of ship and arena icons, with locked ones greyed and crossed
 * out. The constructor starts storage loading and a timer started with 4. Each Update rebuilds the
 * progress texts from Storage.Instance.QueryGamerProgress and AchievementManager counts, and Draw
 * reads the indices that pass sets. A close asked for with B is carried out only once the timer
 * has stopped: Accepted is raised, score sharing is stopped, saving starts and the screen exits.
 * The AddHighscore and AddProgressData helpers write Highscore records to storage, and a record's
 * Note names its kind, which the progress builder matches.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Highscores2;


namespace DalvaVo
{
    public class HighScoreScreen : GameScreen
    {

        #region Fields

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Counts down from the value given in the constructor; until it stops, a requested close
        /// is held back.
        /// </summary>
        Timer timer = new Timer();
        bool timeOver;
        bool GameSaveRequested = false;
        bool SaveNow = true;
        bool AutoClose = false;
        bool InsertDummy = true;
        bool InsertNow = false;
        bool LoadSettings = false;
        bool CloseScreen = false;
        IAsyncResult result;
        Object stateobj;

        private GamePadState currentState;

        private SpriteFont NRFont;
        private Texture2D titleTexture;

        private Texture2D RedXTexture;
        private Texture2D[] rankTexture = new Texture2D[10];
        private static Texture2D[] levelIconTextures = new Texture2D[6];
        private string[] levelTextureNames = {"DeathLoopIcon","SpacePortIcon","RetroHeroIcon","QuantumComputerIcon","PrisonYardIcon","DustBowlIcon"};
        private static Texture2D[] primaryShipTextures = new Texture2D[10];
        private static Texture2D[] overlayShipTextures = new Texture2D[10];
        private string[] rankNames = { "0Cadet", "1PilotOfficer", "2FlyingOfficer", "3FlightLeader", "4SquadronLeader", "5WingCommander", "6Colonel", "7SpaceCommodore", "8SpaceViceMarshal", "9SpaceMarshal" };
        private string[] rankTitles = { "Cadet", "Pilot Officer", "Flying Officer", "Flight Leader", "Squadron Leader", "Wing Commander", "Colonel", "Space Commodore", "Space Vice-Marshal", "Space Marshal" };
        /// <summary>
        /// Set to -1 at the start of every Update and overwritten only when progress data is found,
        /// so -1 means no data this frame.
        /// </summary>
        int RankIndex = 0;
        int ShipsIndex = 0;
        int ArenasIndex = 0;
        int gametypeFilter = -1;
        private Texture2D BGTexture;
        private Color saveColor;
        private Texture2D blankTexture;

        /// <summary>
        /// One list instance, cleared and refilled by the text builders, so anything holding a
        /// reference to it sees the latest build.
        /// </summary>
        private List<Text> hiscoreText = new List<Text>();
        private List<Text> instructionsText = new List<Text>();
        private List<string> HeroGamersList = new List<string>();
        private List<Text> displayText;

        bool isHighscores = true; //else scoreSharing

        bool ScoresChanged = false;
        bool SettingsChanged = false;

        private List<Text> texts = new List<Text>();

        Text autosaveText;
        Text timerText;
        private Text RankNameText;
        private Text RankLevelText;
        #endregion

        public HighScoreScreen()
        {
            // Storage loading starts here rather than in LoadContent, and the close timer begins
            // counting before the first Update.
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
            Storage.Instance.StartLoading();
            saveColor = Color.Orange;
            timer.Start(4);
        }
    #region Load and Unload
        
        public event EventHandler<EventArgs> Accepted;
        public event EventHandler<EventArgs> Cancelled;

        /// <summary>
        /// Loads resources for the player progress screen.
        /// </summary>
        public override void LoadContent()
        {
            // Achievement values for the controlling player are loaded before Update calls
            // CountUnlockedItems on them.
            AchievementManager._achievementManager.LoadAchievementValues(Gamer.SignedInGamers[WorldRules.controllingPlayer]);

            NRFont = ScreenManager.Content.Load<SpriteFont>("Fonts/NewFont2"); 
            blankTexture = ScreenManager.Content.Load<Texture2D>("Textures/blank");
            // The ship and rank graphics are shared through WorldRules and loaded only when the
            // first primary ship texture is still null, so a second instance of this screen reuses
            // them.
            if (WorldRules.primaryShipTextures[0] == null) WorldRules.loadShipAndRankGraphics(ScreenManager.Content);

            titleTexture = this.ScreenManager.Game.Content.Load<Texture2D>("Textures/Screens/PlayerProgressScreen");
            BGTexture = this.ScreenManager.Game.Content.Load<Texture2D>("Textures/Screens/HighScoreScreen");
            //ship texture guys created though worldrules
            int Y = 30;
            // Lines are 18 pixels apart, with a doubled gap after the heading: the heading sits at
            // y 30, the first instruction at 66 and the timer line at 192.
            int lineSpacing = 18;
            instructionsText.Add(new Text(new Vector2(80, Y), "Highscores Test"));
            Y += lineSpacing;
            Y += lineSpacing;
            instructionsText.Add(new Text(new Vector2(80, Y), "(L)T Add Highscore for you"));
            Y += lineSpacing;
            instructionsText.Add(new Text(new Vector2(80, Y), "(R)T Add Highscore for random"));
            Y += lineSpacing;
            instructionsText.Add(new Text(new Vector2(80, Y), "(X) Filter Highscores"));
            Y += lineSpacing;
            instructionsText.Add(new Text(new Vector2(80, Y), "(Y) Save Highscores"));
            Y += lineSpacing;
            instructionsText.Add(new Text(new Vector2(80, Y), "START(ENTER) Clear Highscores"));
            Y += lineSpacing;
            instructionsText.Add(new Text(new Vector2(80, Y), "RB(CTRL) Trim Highscores"));
            Y += lineSpacing;
            autosaveText = new Text(new Vector2(80, Y), "LB) Autosave is OFF");
            Y += lineSpacing;
            // timerText is created here, so LoadContent must run before the first Update writes to
            // it.
            timerText = new Text(new Vector2(80, Y), "Sharing Ends : ");
        }


        public override void UnloadContent()
        {
        }


    #endregion


        #region Update and Draw
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // In the accepted range 0 to 69 the % 1000 leaves the value unchanged, so 45 seconds
            // reads WorldRules.stringList[45].
            if (Highscores2.XnaNetwork.Instance.SecondsLeft >= 0 && Highscores2.XnaNetwork.Instance.SecondsLeft < 70) //dirty fix
                timerText.Str = "Sharing Ends : " + WorldRules.stringList[Highscores2.XnaNetwork.Instance.SecondsLeft % 1000];
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // With all three at -1, Draw skips the rank icon and greys every ship and arena,
            // because i > -2 holds for each index.
            RankIndex = -1;
            ShipsIndex = -1;
            ArenasIndex = -1;
            
            BuildGamerProgressTexts2(Gamer.SignedInGamers[WorldRules.controllingPlayer]);
            // The timer only advances while the guide overlay is hidden, so opening the guide
            // pauses the countdown.
            if (timer.IsActive) //force loading of progress 
            {
                timeOver = false;
                if (!Guide.IsVisible)
                    timer.Update(gameTime);
            }
            else
            {
                timeOver = true;
            }
            if (timeOver)
            {
                // CloseScreen is never reset, so a B press during the countdown is remembered and
                // acted on as soon as the timer stops.
                if (AutoClose)
                    CloseScreen = true;

                if (CloseScreen && !IsExiting)
                {
                    if (Accepted != null)
                        Accepted(this, EventArgs.Empty);

                    // Score sharing is stopped before the save is started, then the screen exits;
                    // this all runs once, on the frame where the timer has expired and a close was
                    // requested: the exiting screen skips it on its later frames.
                    XnaNetwork.Instance.StopSharingScores();
                    Storage.Instance.StartSaving();
                    ExitScreen();
                }
            }
        }

        public override void HandleInput(InputState input)
        {
            // Only records the request; Update decides when the screen actually closes.
            if (input.IsNewButtonPress(Buttons.B) || input.IsNewKeyPress(Keys.B)) { CloseScreen = true; }
        }

        private string GetRandomName()
        {
            // Joins two independently picked pieces, which may be the same one, giving 15 × 15 =
            // 225 possible names.
            return (namePieces[r.Next(namePieces.Length)] + namePieces[r.Next(namePieces.Length)]);
        }

        private static string[] namePieces = { "Cheese", "Eating", "Mud", "Battler", "Cold", "Hot", "Smell", "Tasty", "Nerdy", "Boring", "Dude", "Babe", "23", "25", "19" };
        private static Random r = new Random();
        internal static string[] gametypes = { "Piranha", "Multiplayer", "CO-OP", "CTF" };
        private static string[] datatypes = { "ScoreL", "ScoreS", "ScoreN", "Starts", "Kills", "Deaths", "Missions", "Rank", "", "", "", "" };

        private void AddHighscore(SignedInGamer g)
        {
            // A missing gamer is stored as "Guest" and not sharable; otherwise sharability follows
            // the AllowTradeContent privilege, which makes the access level "ScoreS" or "ScoreL",
            // since network is false.
            AddHighscore(g == null ? "Guest" : g.Gamertag, false, g == null ? false : g.Privileges.AllowTradeContent);
        }

        private void AddProgressData(SignedInGamer g, int starts, int kills, int deaths, int missions, int rank, int ships, int arenas)
        {
            AddProgressData(g == null ? "Guest" : g.Gamertag, r.Next(1000), r.Next(100), r.Next(100), r.Next(11), r.Next(9), r.Next(16), r.Next(9));
        }

        private void AddHighscore()
        {
            AddHighscore(GetRandomName(), true);
        }

        private void AddHighscore(string name, bool network)
        {
            // Level runs from 1 to 10 and multiplies the score, so the score is at most 9999 × 10
            // × 10 = 999,900; level 3 with a draw of 250 gives 7,500.
            int level = r.Next(10) + 1;

            // The date is set back by 0 to 65535 steps of 1,000,000,000 ticks; at 100 ns per
            // DateTime tick each step is 100 seconds, so up to about 75.8 days.
            Highscore highscoreInfo = new Highscore(new DateTime(Timing.NowTicks - ((r.Next() & 65535) * 1000000000L)), name,
                gametypes[r.Next(gametypes.Length)], r.Next(10000) * 10 * level, level, "ScoreL");

            Storage.Instance.AddHighscore(highscoreInfo, network);
        }

        private void AddHighscore(string name, bool network, bool sharable)
        {
            // Checked in order, so network wins over sharable: network true always gives "ScoreN",
            // otherwise sharable picks "ScoreS", otherwise "ScoreL".
            string accessLevel = "ScoreL";
            if (sharable) accessLevel = "ScoreS";
            if (network) accessLevel = "ScoreN";
            int level = r.Next(10) + 1;

            Highscore highscoreInfo = new Highscore(new DateTime(Timing.NowTicks - ((r.Next() & 65535) * 1000000000L)), name,
                gametypes[r.Next(gametypes.Length)], r.Next(10000) * 10 * level, level, accessLevel);

            Storage.Instance.AddHighscore(highscoreInfo, network);
        }


        /// <summary>
        /// Score, statistic and game type come from the caller and the date is the current time;
        /// the access level depends only on sharable.
        /// </summary>
        internal static void AddHighscore(string name, bool network, bool sharable, int score, int statistic, string gameType)
        {
            string accessLevel = "ScoreL";
            if (sharable) accessLevel = "ScoreS";

            Highscore highscoreInfo = new Highscore(new DateTime(Timing.NowTicks), name,
                gameType, score, statistic, accessLevel);

            Storage.Instance.AddHighscore(highscoreInfo, network);
        }

        /// <summary>
        /// Writes seven local records that share one timestamp, the first game type and a statistic
        /// of -1, with the Note naming what the score means, for example "Kills" or "Rank".
        /// </summary>
        internal static void AddProgressData(string name, int starts, int kills, int deaths, int missions, int rank, int ships, int arenas)
        {
            int level = r.Next(10) + 1;
            DateTime dateTime = new DateTime(Timing.NowTicks);

            Highscore highscoreInfo = new Highscore(dateTime, name, gametypes[0], starts
            , -1, "Starts");
            Storage.Instance.AddHighscore(highscoreInfo, false);

            highscoreInfo = new Highscore(dateTime, name, gametypes[0], kills
            , -1, "Kills");
            Storage.Instance.AddHighscore(highscoreInfo, false);

            highscoreInfo = new Highscore(dateTime, name, gametypes[0], deaths
            , -1, "Deaths");
            Storage.Instance.AddHighscore(highscoreInfo, false);

            highscoreInfo = new Highscore(dateTime, name, gametypes[0], missions
            , -1, "Missions");
            Storage.Instance.AddHighscore(highscoreInfo, false);

            highscoreInfo = new Highscore(dateTime, name, gametypes[0], rank
            , -1, "Rank");
            Storage.Instance.AddHighscore(highscoreInfo, false);

            highscoreInfo = new Highscore(dateTime, name, gametypes[0], ships
            , -1, "Ships");
            Storage.Instance.AddHighscore(highscoreInfo, false);

            highscoreInfo = new Highscore(dateTime, name, gametypes[0], arenas
            , -1, "Arenas");
            Storage.Instance.AddHighscore(highscoreInfo, false);
        }

        /// <summary>
        /// A gametypeFilter of -1 passes null as the game type, giving the "All Highscores"
        /// heading; otherwise the filter indexes gametypes.
        /// </summary>
        private void BuildHighscoreTexts()
        {
            hiscoreText.Clear();
            Vector2 vec = new Vector2(150, 180);

            Highscore[] highscores = Storage.Instance.QueryHighscores(null, (gametypeFilter == -1) ? null : gametypes[gametypeFilter], null, null, 20);
            hiscoreText.Add(new Text(new Vector2(420, 220), (gametypeFilter == -1) ? "All Highscores" : gametypes[gametypeFilter] + " Highscores"));

            for (int c = 0; c < highscores.Length; c++)
            {
                Highscore current = highscores[c];

                // Row c is drawn at y = 280 + 20c, with six columns at x 230, 410, 610, 810, 950
                // and 1000, so the fourth row (c = 3) sits at y 340.
                hiscoreText.Add(new Text(new Vector2(80 + vec.X, 100 + 20 * c + vec.Y), current.Date.ToShortDateString()));
                hiscoreText.Add(new Text(new Vector2(260 + vec.X, 100 + 20 * c + vec.Y), current.Gamertag));
                hiscoreText.Add(new Text(new Vector2(460 + vec.X, 100 + 20 * c + vec.Y), current.Gametype));
                hiscoreText.Add(new Text(new Vector2(660 + vec.X, 100 + 20 * c + vec.Y), current.Score.ToString()));
                hiscoreText.Add(new Text(new Vector2(800 + vec.X, 100 + 20 * c + vec.Y), current.Statistic.ToString()));
                hiscoreText.Add(new Text(new Vector2(850 + vec.X, 100 + 20 * c + vec.Y), current.Note));
            }
        }

        private void BuildGamerProgressTexts(string name)
        {
            hiscoreText.Clear();
            Vector2 vec = new Vector2(150, 180);

            Highscore[] highscores = Storage.Instance.QueryHighscores(null, (gametypeFilter == -1) ? null : gametypes[gametypeFilter], null, null, 20);

            for (int c = 0; c < highscores.Length; c++)
            {
                // Records whose Note starts with "Sc" (ScoreL, ScoreS, ScoreN) are skipped,
                // leaving only progress records. Skipped rows keep their index, so they leave
                // gaps.
                if (highscores[c].Note.Substring(0, 2) != "Sc")
                {
                    Highscore current = highscores[c];
                    // HeroGamersList is never cleared, so it collects every gamertag seen across
                    // calls, and index 0 stays the first one added.
                    if (!HeroGamersList.Contains(current.Gamertag)) HeroGamersList.Add(current.Gamertag);

                    hiscoreText.Add(new Text(new Vector2(80 + vec.X, 100 + 20 * c + vec.Y), current.Date.ToShortDateString()));
                    hiscoreText.Add(new Text(new Vector2(260 + vec.X, 100 + 20 * c + vec.Y), current.Gamertag));
                    hiscoreText.Add(new Text(new Vector2(460 + vec.X, 100 + 20 * c + vec.Y), current.Gametype));
                    hiscoreText.Add(new Text(new Vector2(660 + vec.X, 100 + 20 * c + vec.Y), current.Score.ToString()));
                    hiscoreText.Add(new Text(new Vector2(800 + vec.X, 100 + 20 * c + vec.Y), current.Statistic.ToString()));
                    hiscoreText.Add(new Text(new Vector2(850 + vec.X, 100 + 20 * c + vec.Y), current.Note));
                }
            }
            hiscoreText.Add(new Text(new Vector2(420, 220), "Progress Of Gamer:"));
            hiscoreText.Add(new Text(new Vector2(640, 220), HeroGamersList[0]));
        }

        /// <summary>
        /// Runs on every Update. Missions and Kills records are shown from their own scores, while
        /// Arenas, Ships and Rank records only trigger a count of unlocked items from the
        /// achievement manager.
        /// </summary>
        private void BuildGamerProgressTexts2(SignedInGamer g)
        {
            hiscoreText.Clear();
            Vector2 vec = new Vector2(170, 40);

            Highscore[] highscores = Storage.Instance.QueryGamerProgress(g.Gamertag, (gametypeFilter == -1) ? null : gametypes[gametypeFilter], null, null, 20);
            for (int c = 0; c < highscores.Length; c++)
            {
                if (highscores[c].Note.Substring(0, 2) != "Sc")
                {
                    Highscore current = highscores[c];
                    if (!HeroGamersList.Contains(current.Gamertag)) HeroGamersList.Add(current.Gamertag);
                    // Only records belonging to the given gamer fill the display; other gamertags
                    // are merely collected in HeroGamersList.
                    if (g.Gamertag!= null && current.Gamertag == g.Gamertag)
                    {
                        if (highscores[c].Note == "Missions")
                        {
                            hiscoreText.Add(new Text(new Vector2(270 + vec.X, 165 + vec.Y), current.Gamertag));
                            hiscoreText.Add(new Text(new Vector2(270 + vec.X, 244 + vec.Y), current.Score.ToString()+"/30"));
                        }
                        if (highscores[c].Note == "Kills") hiscoreText.Add(new Text(new Vector2(520 + vec.X, 244 + vec.Y), current.Score.ToString()));
                        if (highscores[c].Note == "Arenas")
                        {
                            ArenasIndex = AchievementManager._achievementManager.CountUnlockedItems(AchievementType.Arenas);
                        }
                        if (highscores[c].Note == "Ships")
                        {
                            ShipsIndex = AchievementManager._achievementManager.CountUnlockedItems(AchievementType.Ships);
                        }
                        if (highscores[c].Note == "Rank")
                        {
                            int charWidth = 9;
                            // The rank index is the unlocked rank count minus one, floored at 0.
                            // Four unlocked ranks give index 3, shown as "Level : 3" and "Flight
                            // Leader".
                            RankIndex = AchievementManager._achievementManager.CountUnlockedItems(AchievementType.Rank) - 1;
                            if (RankIndex < 0) RankIndex = 0; if (RankIndex > 10) RankIndex = 10;
                            RankLevelText = new Text(new Vector2(750 +  vec.X, 145 + vec.Y), "Level : " + RankIndex);
                            // Centres the title around x 790 using 9 pixels per character and
                            // integer halving: "Flight Leader" has 13 characters, 13 / 2 = 6, so x
                            // = 790 − 54 + 170 = 906.
                            RankNameText = new Text(new Vector2( 790 - (rankTitles[RankIndex].Length / 2) *  charWidth + vec.X, 265 + vec.Y), rankTitles[RankIndex]);
                        }
                    }
                }
            }
            // Triggered when no Missions or Kills text was added, even if Rank, Ships or Arenas
            // records were read, and it then overwrites those indices with defaults.
            if (hiscoreText.Count == 0)
            {
                // A null gamertag shows "Loading Data" in the name slot.
                if (g.Gamertag != null)  hiscoreText.Add(new Text(new Vector2(270 + vec.X, 165 + vec.Y), g.Gamertag));
                else hiscoreText.Add(new Text(new Vector2(270 + vec.X, 165 + vec.Y), "Loading Data"));
                hiscoreText.Add(new Text(new Vector2(270 + vec.X, 244 + vec.Y), "0/30"));
                hiscoreText.Add(new Text(new Vector2(520 + vec.X, 244 + vec.Y), "0"));
                // With 2, the first two ships and arenas are drawn unlocked, because only i > 1 is
                // greyed out.
                ArenasIndex = 2;
                ShipsIndex = 2;
                RankIndex = 0;
                int charWidth = 9;
                RankLevelText = new Text(new Vector2(750 + vec.X, 145 + vec.Y), "Level : " + RankIndex);
                RankNameText = new Text(new Vector2(790 - (rankTitles[RankIndex].Length / 2) * charWidth + vec.X, 265 + vec.Y), rankTitles[RankIndex]);
            }
        }

        public void DrawTexts(SpriteBatch spriteBatch, Vector2 offset)
        {
            float scale = 0.4f;
            // Falls back to hiscoreText on first use; because that list is refilled in place, the
            // drawn texts follow each rebuild.
            if (displayText == null) displayText = hiscoreText;
            
            if (isHighscores)
            {
                foreach (Text text in displayText)
                {
                    // List texts are drawn at 0.4 × 2.4 = 0.96 scale, while the two rank texts
                    // below use 0.4. All are shifted by the transition offset.
                    spriteBatch.DrawString(NRFont, text.Str, text.Pos + offset, text.Color, 0, new Vector2(0, 0), scale * 2.4f, SpriteEffects.None, 0);
                }                
            }

            if (RankNameText != null) spriteBatch.DrawString(NRFont, RankNameText.Str, RankNameText.Pos + offset, RankNameText.Color, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
            if (RankLevelText != null) spriteBatch.DrawString(NRFont, RankLevelText.Str, RankLevelText.Pos + offset, RankLevelText.Color, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Switches displayText between a freshly built highscore list and
        /// WorldRules.scoreSharingEvents. The next Update refills hiscoreText with progress texts,
        /// replacing the highscore rows.
        /// </summary>
        private void ToggleHighscores()
        {
            isHighscores = !isHighscores;

            if (isHighscores)
            {
                BuildHighscoreTexts();
                displayText = hiscoreText;
            }
            else
            {
                displayText = WorldRules.scoreSharingEvents;
            }
        }

        /// <summary>
        /// Draws the screen. 
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 5 / 10);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            // Centres the title horizontally and places it 3% of the viewport height from the top.
            Vector2 titleSafePosition = new Vector2((viewportSize.X - titleTexture.Width) / 2, viewportSize.Y * .03f);

            // The title safe position should move faster than the title fades, to make it look
            // like the title is accelerating away as it fades out. We therefore raise the
            // exponent of the transition position when calculating the safe title offset, to
            // control the rate at which the offset changes.
            float dy = (float)Math.Pow(TransitionPosition, 2);
            // At TransitionPosition 0.5, dy is 0.25, so the title rises 64 pixels.
            titleSafePosition.Y -= dy * 256;
            // The same upward shift is passed to every other element, so the whole layout slides
            // with the title.
            Vector2 dVector2 = new Vector2(0, dy * -256);

            ScreenManager.SpriteBatch.Begin();

            ScreenManager.SpriteBatch.Draw(titleTexture, titleSafePosition, Color.White);
            // Drawn only once a rank index has been set; % 10 keeps the index within 0 to 9.
            if (RankIndex >= 0) ScreenManager.SpriteBatch.Draw(WorldRules.rankTexture[RankIndex%10], new Vector2(930, 210) + dVector2, Color.White);


            for (int i = 0; i < 10; i++)
            {
                bool redX = false;
                // Ship colours step through every second entry of ShipColors, wrapping at 18: ship
                // 9 uses (9 × 2) % 18 = 0.
                Color color1 = Ship.ShipColors[(i * 2) % 18];
                Color greyOut = Color.White;
                // Ship i counts as locked when i ≥ ShipsIndex; with ShipsIndex 3, ships 0 to 2
                // keep their colours and ships 3 to 9 are greyed and crossed.
                if (i > ShipsIndex - 1) {color1 = Color.DarkGray * 0.5f; greyOut = Color.DarkGray * 0.5f; redX = true;};
                // Ships are placed side by side from x 430 at the width of ship 0, which assumes
                // all ship textures share that width.
                Vector2 vec2 = new Vector2(430 + (i * WorldRules.primaryShipTextures[0].Width), 460) + dVector2;
                ScreenManager.SpriteBatch.Draw(WorldRules.primaryShipTextures[i], vec2, greyOut);
                // The overlay is tinted with the ship colour over the primary texture, so a locked
                // ship shows both layers in half-strength dark grey.
                ScreenManager.SpriteBatch.Draw(WorldRules.overlayShipTextures[i], vec2, color1); 
                if (redX) ScreenManager.SpriteBatch.Draw(WorldRules.RedXTexture, vec2, Color.White);
            }
            
            for (int i = 0; i < 6; i++)
            {
                bool redX = false;
                Vector2 vecOffset = new Vector2(16,16);
                Color greyOut = Color.White;
                // Arena i is locked when i ≥ ArenasIndex, using the same rule as the ships.
                if (i > ArenasIndex - 1) { greyOut = Color.DarkGray * 0.5f; redX = true; };
                Vector2 vec2 = new Vector2(430 + (i * WorldRules.levelIconTextures[0].Width), 350) + dVector2;
                ScreenManager.SpriteBatch.Draw(WorldRules.levelIconTextures[i], vec2, greyOut);
                // The red cross is offset 16 pixels right and down from the arena icon's corner.
                if (redX) ScreenManager.SpriteBatch.Draw(WorldRules.RedXTexture, vec2 + vecOffset, Color.White);
            }

            // Texts are drawn last, so they appear above the icons.
            DrawTexts(ScreenManager.SpriteBatch, dVector2);

            ScreenManager.SpriteBatch.End();
        }

      #endregion
    }
}
