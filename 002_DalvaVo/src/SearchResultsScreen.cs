/*
 * Shows the sessions a network search found and joins the one the player picks. The entry list
 * starts as a single placeholder. SessionsFound rebuilds it with one line per session plus Exit,
 * and OnSelectEntry starts an asynchronous join tracked by a NetworkBusyScreen. That screen's
 * OperationCompleted event reaches SessionJoined, which replaces this screen with a LobbyScreen.
 * Any failure puts up a MessageBoxScreen and leaves this list in place.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace DalvaVo
{
    /// <summary>
    /// Lists the sessions a search found, to join one of them or go back. The network menus put
    /// it up before the search starts and hand it the search result through SessionsFound.
    /// </summary>
    public class SearchResultsScreen : MenuScreen
    {
        #region Fields

        NetworkSessionType sessionType;
        AvailableNetworkSessionCollection availableSessions;

        Texture2D titleTexture;

        #endregion

        public SearchResultsScreen(NetworkSessionType sessionType)
        {
            this.sessionType = sessionType;

            // This is a placeholder. While availableSessions is null it is both the only entry and
            // the last, so selecting it cancels.
            MenuEntries.Add("Searching...");

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);
        }

        public override void LoadContent()
        {
            titleTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/MultiplayerHeader01");

            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            menuYOffset = -200;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Event handler for the end of the search: one entry per session found, then Exit.
        /// </summary>
        public void SessionsFound(object sender, OperationCompletedEventArgs e)
        {
            MenuEntries.Clear();

            try
            {
                // If EndFind throws, availableSessions keeps its earlier value, which is null on
                // the first call, so the list holds only the failure message and Exit.
                availableSessions = NetworkSession.EndFind(e.AsyncResult);
            }
            catch (Exception ex)
            {
                MenuEntries.Add("Failed searching for the session.");
                Console.WriteLine("Failed to search for session:  " + ex.Message);
            }

            if (availableSessions != null)
            {
                foreach (AvailableNetworkSession session in availableSessions)
                {
                    // Entries are added in collection order, so entry i stands for
                    // availableSessions[i], which OnSelectEntry relies on.
                    MenuEntries.Add(session.HostGamertag + "  (" + session.CurrentGamerCount + " in the " +
                        (sessionType == NetworkSessionType.SystemLink ? "System Link" : "Xbox LIVE") + " session)");
                }

                if (availableSessions.Count == 0)
                    MenuEntries.Add("No sessions found.");
            }

            // Exit is always the last entry, whatever came before it.
            MenuEntries.Add("Exit");
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            // Indices past the sessions are messages or Exit, and only the last one cancels. With
            // 2 sessions, entries 0 and 1 join and entry 2 exits. With none, No sessions found at
            // 0 does nothing and Exit at 1 cancels.
            if (availableSessions == null || entryIndex >= availableSessions.Count)
            {
                // The message entries and Exit leave the screen.
                if (entryIndex == MenuEntries.Count - 1)
                    OnCancel();
                return;
            }

            try
            {
                // No callback is passed here. The busy screen is handed the result, and its
                // OperationCompleted event leads to SessionJoined.
                IAsyncResult result = NetworkSession.BeginJoin(availableSessions[entryIndex], null, null);

                NetworkBusyScreen busyScreen = new NetworkBusyScreen("Joining the session...", result);
                busyScreen.OperationCompleted += SessionJoined;

                ScreenManager.AddScreen(busyScreen);
            }
            catch (Exception ex)
            {
                // A throw from BeginJoin leaves this screen up, so another entry can be tried.
                ShowFailure("Failed joining the session.", ex);
            }
        }

        /// <summary>
        /// The lobby of the joined session takes the place of this screen.
        /// </summary>
        void SessionJoined(object sender, OperationCompletedEventArgs e)
        {
            NetworkSession networkSession = null;

            try
            {
                networkSession = NetworkSession.EndJoin(e.AsyncResult);
            }
            catch (NetworkSessionJoinException ex)
            {
                ShowFailure("Failed joining the session (" + ex.JoinError + ").", ex);
            }
            catch (Exception ex)
            {
                ShowFailure("Failed joining the session.", ex);
            }

            // The session is still null after either failure, so the list stays up for another
            // try.
            if (networkSession != null)
            {
                // The list exits as the lobby is added, so the lobby takes its place among the
                // screens.
                ExitScreen();

                LobbyScreen lobby = new LobbyScreen(networkSession);
                lobby.ScreenManager = ScreenManager;
                ScreenManager.AddScreen(lobby);
            }
        }

        void ShowFailure(string message, Exception ex)
        {
            ScreenManager.AddScreen(new MessageBoxScreen(message));
            Console.WriteLine("Failed to join session:  " + ex.Message);
        }

        protected override void OnCancel()
        {
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            DrawHeader(titleTexture);
            base.Draw(gameTime);
        }
    }
}
