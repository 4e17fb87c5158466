using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace DalvaVo
{
    /// <summary>
    /// Plays the World a lobby has set up, over the lobby's network session. The lobby stays
    /// beneath it, updating the session, and takes over again when the game is won, lost or
    /// left.
    /// </summary>
    public class GameplayScreen : GameScreen
    {
        #region Fields

        NetworkSession networkSession;
        World world;

        bool started;
        bool resultRecorded;

        /// <summary>
        /// The quit box is up: a single-player mission stands still; a network game runs on.
        /// </summary>
        bool quitBoxShown;

        /// <summary>
        /// Runs from the end of the game until the screen hands back to the lobby.
        /// </summary>
        Timer endTimer = new Timer();

        #endregion

        public GameplayScreen(NetworkSession networkSession, World world)
        {
            if (networkSession == null)
                throw new ArgumentNullException("networkSession");
            if (world == null)
                throw new ArgumentNullException("world");

            this.networkSession = networkSession;
            this.world = world;

            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            // The lobby disposes the world once it is uncovered, so the screen leaves at once.
            TransitionOffTime = TimeSpan.FromSeconds(0.0);
        }

        public override void LoadContent()
        {
            // The host leaving ends the session, and the lobby disposes the world.
            networkSession.SessionEnded += networkSession_SessionEnded;

            AudioManager.PlayRandomMusic(ScreenManager.Game);
        }

        public override void UnloadContent()
        {
            networkSession.SessionEnded -= networkSession_SessionEnded;
        }

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!started)
            {
                started = true;
                if (WorldRules.currentEngagement == EngagementType.Training)
                    ScreenManager.AddScreen(new InPlayMessageScreen(WorldRules.currentMission.missionTitle, PopupScreenType.Mission, 0.5f, 2f));
            }

            // The lobby beneath updates the session; the world runs here, paused for the local
            // player while a popup has the focus.
            if (quitBoxShown && networkSession.SessionType == NetworkSessionType.Local)
                return;
            if (!world.GameWon)
                world.updateTimer(gameTime);
            world.Update((float)gameTime.ElapsedGameTime.TotalSeconds, !IsActive);

            if (world.GameWon)
            {
                if (!resultRecorded)
                {
                    resultRecorded = true;
                    RecordResult();
                    endTimer.Start(4);
                }

                endTimer.Update(gameTime);
                if (!endTimer.IsActive && !IsExiting)
                    ExitScreen();
            }
        }

        /// <summary>
        /// Escape or Back asks whether to leave the game, pausing a single-player mission.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input.MenuCancel && !world.GameWon)
            {
                MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Quit the game?");
                confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
                confirmQuitMessageBox.Cancelled += (sender, e) => quitBoxShown = false;
                ScreenManager.AddScreen(confirmQuitMessageBox);
                quitBoxShown = true;
            }
        }

        /// <summary>
        /// Leaving the game leaves its session: the lobby sees GameExited and closes too.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, EventArgs e)
        {
            world.GameExited = true;
            ExitScreen();
        }

        void networkSession_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            ExitScreen();
        }

        /// <summary>
        /// Counts the local player's kills and deaths to the achievements, and keeps the result
        /// as a highscore and the gamer's progress as progress records.
        /// </summary>
        void RecordResult()
        {
            if (networkSession.LocalGamers.Count == 0)
                return;

            LocalNetworkGamer gamer = networkSession.LocalGamers[0];
            PlayerData playerData = gamer.Tag as PlayerData;
            if (playerData == null || playerData.Ship == null)
                return;

            string result = world.GameLost ? "Mission Failed" : "Mission Completed";
            // A network game is won by its top scorer.
            if (networkSession.SessionType != NetworkSessionType.Local && world.WinnerIndex >= 0 &&
                world.WinnerIndex < networkSession.AllGamers.Count)
                result = networkSession.AllGamers[world.WinnerIndex].Gamertag + " Wins";
            ScreenManager.AddScreen(new InPlayMessageScreen(result, PopupScreenType.Mission, 0.2f, 3f));

            for (int i = 0; i < playerData.Ship.Score; i++)
                DalvaVo._achievementManager.RegisterEvent(AchievementType.Kills);
            for (int i = 0; i < playerData.Ship.Deaths; i++)
                DalvaVo._achievementManager.RegisterEvent(AchievementType.Die);
            DalvaVo._achievementManager.SaveAchievementValues(gamer.SignedInGamer);

            SignedInGamer signedInGamer = gamer.SignedInGamer;
            string gametype = HighScoreScreen.gametypes[WorldRules.currentEngagement == EngagementType.Training ? 0 : 1];
            HighScoreScreen.AddHighscore(signedInGamer.Gamertag, false, signedInGamer.Privileges.AllowTradeContent,
                                         playerData.Ship.Score, playerData.Ship.Deaths, gametype);

            XBLIGProgress progress = WorldRules.currentGamerProgress;
            HighScoreScreen.AddProgressData(signedInGamer.Gamertag, progress.starts, progress.kills, progress.deaths,
                                            progress.missions, progress.rank, progress.ships, progress.arenas);
            Highscores2.Storage.Instance.StartSaving();
        }

        public override void Draw(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            // The camera keeps the local ship in the middle of the screen.
            world.Draw(elapsedTime, World.LocalShipPosition - viewportSize / 2);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            // One HUD per gamer, alternating between the top and the bottom edge.
            for (int i = 0; i < networkSession.AllGamers.Count; i++)
            {
                Vector2 position = new Vector2(140 + (i / 2) * 250, (i % 2 == 0) ? 90 : viewportSize.Y - 90);
                world.DrawPlayerData((float)gameTime.TotalGameTime.TotalSeconds, networkSession.AllGamers[i],
                                     position, spriteBatch, false, false);
            }

            // Seconds left, at the top.
            string seconds = WorldRules.stringList[MathHelper.Clamp(WorldRules.secondsRemaining, 0, 1000)];
            Vector2 size = world.PlayerFont.MeasureString(seconds);
            spriteBatch.DrawString(world.PlayerFont, seconds, new Vector2(viewportSize.X / 2, 40), Color.White,
                                   0, size / 2, 1f, SpriteEffects.None, 0);

            spriteBatch.End();

            // Fade in as the screen transitions on.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        #endregion
    }
}
