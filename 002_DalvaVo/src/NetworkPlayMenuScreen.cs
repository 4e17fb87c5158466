/*
 * Builds and runs the network play menu, whose entries depend on whether the controlling player is
 * signed out, signed in locally, or signed in to Xbox LIVE, and on trial mode and pending invites.
 * Update works out that sign-in state every frame and assigns it to State, whose setter rebuilds
 * MenuEntries only when something relevant changed, and OnSelectEntry maps an entry index back to
 * an action using the same state. Each network action calls a Begin method, hands the IAsyncResult
 * to a NetworkBusyScreen, and subscribes a completion handler that calls the matching End method.
 * A successful create or join ends by pushing a LobbyScreen, while any failure pushes a
 * MessageBoxScreen.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
#endregion

namespace DalvaVo
{
    public class NetworkPlayMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Header and tagline images loaded in LoadContent and drawn in Draw; Draw uses their
        /// widths to centre them, so it relies on LoadContent having run first.
        /// </summary>
        Texture2D titleTexture, tagLineTexture;

        // keep track of state
        enum NetworkPlayMenuState
        {
            /// <summary>
            /// Empty is only the starting value and has no menu layout, so the first real state
            /// assigned always differs from it and forces the first build of the entries.
            /// </summary>
            Empty, SignedOut, SignedInLocal, SignedInLive
        };
        /// <summary>
        /// The setter rebuilds the menu, and entry indexes in OnSelectEntry depend on the order the
        /// entries are added here, so both must be changed together.
        /// </summary>
        NetworkPlayMenuState State
        {
            get { return state; }
            set
            {
                // Update assigns this property every frame, so the setter returns early unless the
                // state, the trial flag or the forced-refresh flag changed; otherwise the list
                // would be cleared and refilled each frame.
                if
                (
                    state == value &&
                    trialMode == Guide.IsTrialMode &&
                    updateState == false
                )
                    return;
                else
                {
                    updateState = false;
                    state = value;
                    trialMode = Guide.IsTrialMode;
                }

                // The entry list may not exist yet, in which case the new state and trial flag are
                // still stored but no entries are built.
                if (MenuEntries != null)
                {
                    switch (state)
                    {
                        // Gives five fixed entries at indexes 0 to 4, then one optional entry and
                        // Exit, so Exit sits at index 5 or 6 depending on the optional entry.
                        case (NetworkPlayMenuState.SignedInLive):
                            MenuEntries.Clear();

                            MenuEntries.Add("Quick Match");

                            MenuEntries.Add("Host Xbox LIVE Session");
                            MenuEntries.Add("Join Xbox LIVE Session");

                            MenuEntries.Add("Host System Link Session");
                            MenuEntries.Add("Join System Link Session");

                            // Trial mode wins over a pending invite, so only one optional entry is
                            // ever added; for example, in trial mode with an invite the list is
                            // the five fixed entries, Unlock Full Game, then Exit.
                            if (Guide.IsTrialMode)
                                MenuEntries.Add("Unlock Full Game");
                            else if (ScreenManager.invited != null)
                                MenuEntries.Add("Join Invited Game");

                            MenuEntries.Add("Exit");
                            break;
                        // A local-only profile gets system link entries at indexes 0 and 1 and
                        // Exit at 2.
                        case (NetworkPlayMenuState.SignedInLocal):
                            MenuEntries.Clear();

                            MenuEntries.Add("Host System Link Session");
                            MenuEntries.Add("Join System Link Session");

                            MenuEntries.Add("Exit");
                            break;
                        // Signed-out layout: Sign In at index 0 and Exit at 1.
                        case (NetworkPlayMenuState.SignedOut):
                            MenuEntries.Clear();

                            MenuEntries.Add("Sign In");
                            MenuEntries.Add("Exit");
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        // keep track of which gamer is active
        private Gamer activeGamer = null;
        /// <summary>
        /// Starts as Empty so the first assignment through State differs and builds the menu.
        /// </summary>
        private NetworkPlayMenuState state = NetworkPlayMenuState.Empty;
        /// <summary>
        /// Trial flag captured when the entries were last built; OnSelectEntry reads it so the
        /// action matches the list on screen.
        /// </summary>
        private bool trialMode;
        /// <summary>
        /// Set to true to force the next State assignment to rebuild the entries even when the
        /// state itself is unchanged.
        /// </summary>
        private bool updateState = false;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public NetworkPlayMenuScreen()
        {
            // Takes one second to transition on and leaves with no off transition.
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);

            // update the entries according to trial mode
            trialMode = Guide.IsTrialMode;
            // The state is still Empty here, so the first Update rebuilds the entries regardless
            // of these values.
            updateState = false;
        }

        /// <summary>
        /// Load content
        /// </summary>
        public override void LoadContent()
        {
            // Both header textures come from the game's shared content manager through
            // ScreenManager, so ScreenManager must be assigned before LoadContent is called.
            titleTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Headers/MultiplayerHeader01");
            tagLineTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Headers/MainMenuTagline01");

            base.LoadContent();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Set on every update rather than once, so this screen's value is reapplied each frame
            // before the base update runs.
            menuYOffset = - 200;
            bool liveSignedIn = false;
            bool localSignedIn = false;

            // update the signed in state
            if (Gamer.SignedInGamers.Count > 0)
            {
                // Only the gamer whose PlayerIndex matches the controlling player affects the
                // state; other signed-in gamers are ignored.
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    // check to see if this is the active gamer
                    if (gamer.PlayerIndex == WorldRules.controllingPlayer)
                    {
                        activeGamer = gamer;

                        if (gamer.IsSignedInToLive)
                        {
                            liveSignedIn = true;
                            State = NetworkPlayMenuState.SignedInLive;
                        }
                        else
                        {
                            localSignedIn = true;
                            State = NetworkPlayMenuState.SignedInLocal;
                        }
                    }
                }

                // Gamers may be signed in while none of them is the controlling player; that case
                // counts as signed out.
                if (!liveSignedIn && !localSignedIn)
                    State = NetworkPlayMenuState.SignedOut;
            }
            else
                State = NetworkPlayMenuState.SignedOut;

            // The base update runs after State is settled, so it sees entries that match the
            // current sign-in state.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Responds to the selection of a menu entry.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            // handle each of the actions based on the current state
            switch (state)
            {
                // Switches on the state field rather than recomputing it, so indexes match the
                // list built by the last State assignment.
                case NetworkPlayMenuState.SignedInLive:
                    switch (entryIndex)
                    {
                        case 0:
                            QuickMatchSession();
                            break;

                        case 1:
                            CreateSession(NetworkSessionType.PlayerMatch);
                            break;

                        case 2:
                            FindSession(NetworkSessionType.PlayerMatch);
                            break;

                        case 3:
                            CreateSession(NetworkSessionType.SystemLink);
                            break;

                        case 4:
                            FindSession(NetworkSessionType.SystemLink);
                            break;

                        case 5:
                            // This reads the cached trialMode and the entry itself, not Guide.IsTrialMode
                            // or a later invite, so the action matches the entry that was built with
                            // the list. When slot 5 is neither offer nor invite, it holds "Exit", so it
                            // cancels.
                            if (trialMode == true)
                                ShowOffer();
                            else if (MenuEntries[5] == "Join Invited Game")
                                JoinInvitedGame();
                            else
                                OnCancel();
                            break;

                        // Index 6 exists only when the optional Unlock or Join Invited entry
                        // occupies index 5, which pushes Exit to 6.
                        case 6:
                            OnCancel();
                            break;
                    }
                    break;

                case NetworkPlayMenuState.SignedInLocal:
                    switch (entryIndex)
                    {
                        case 0:
                            CreateSession(NetworkSessionType.SystemLink);
                            break;

                        case 1:
                            FindSession(NetworkSessionType.SystemLink);
                            break;

                        case 2:
                            OnCancel();
                            break;
                    }
                    break;

                case NetworkPlayMenuState.SignedOut:
                    switch (entryIndex)
                    {
                        case 0:
                            // The sign-in pane is requested only while the Guide is not already
                            // open.
                            if (!Guide.IsVisible)
                            {
                                // Asks for a single-profile sign-in pane that also accepts local
                                // profiles; the next Update picks up the new sign-in and rebuilds
                                // the menu.
                                Guide.ShowSignIn(1, false);
                            }
                            break;

                        case 1:
                            OnCancel();
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Opens the marketplace for the controlling player, so a trial copy can be unlocked from
        /// the menu.
        /// </summary>
        private void ShowOffer()
        {
            Guide.ShowMarketplace(WorldRules.controllingPlayer);
        }

        /// <summary>
        /// Joins the pending invite for the controlling player and shows a busy screen until
        /// InvitedSessionJoined receives the result.
        /// </summary>
        public void JoinInvitedGame()
        {
            // The session API takes a list of local gamers; only the controlling player is added.
            List<SignedInGamer> gamers = new List<SignedInGamer>();

            SignedInGamer validGamer =
                Gamer.SignedInGamers[WorldRules.controllingPlayer];
            if (validGamer == null)
                throw new GamerPrivilegeException();

            gamers.Add(validGamer);

            try
            {
                IAsyncResult result = NetworkSession.BeginJoinInvited(
                    gamers, null, null);

                // Make the busy screen.
                NetworkBusyScreen busyScreen =
                    new NetworkBusyScreen("Joining the session...", result);

                busyScreen.OperationCompleted +=
                    new EventHandler<OperationCompletedEventArgs>(InvitedSessionJoined);

                // The busy screen completes the asynchronous call and raises OperationCompleted,
                // which InvitedSessionJoined handles.
                ScreenManager.AddScreen(busyScreen);
            }
            catch
            {
                // Any exception from starting the join is caught here and shown as a plain failure
                // message.
                ScreenManager.AddScreen(new MessageBoxScreen("Failed joining the session."));
            }

            // The invite is cleared whether or not the join started, so it is offered only once.
            ScreenManager.invited = null;
            // Forces the next State assignment to rebuild the entries, removing Join Invited Game
            // even though the sign-in state has not changed.
            updateState = true;
        }

        /// <summary>
        /// Returns to the main menu.
        /// </summary>
        protected override void OnCancel()
        {
            // Leaving this screen always replaces it with a new main menu screen.
            ExitScreen();
            ScreenManager.AddScreen(new MainMenuScreen());
        }

        /// <summary>
        /// If naviagting a menu, change presence back to main menu.
        /// </summary>
        public override void UpdatePresence()
        {
            // Sets the presence of every gamer signed in to LIVE, not only the controlling player.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.IsSignedInToLive)
                {
                    gamer.Presence.PresenceMode = GamerPresenceMode.OnMainMenu;
                }
            }
        }

        /// <summary>
        /// Searches for ranked-style player match sessions for the controlling player, then
        /// QuickMatchSearchCompleted joins the first one found.
        /// </summary>
        private void QuickMatchSession()
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>();

            SignedInGamer validGamer =
                Gamer.SignedInGamers[WorldRules.controllingPlayer];
            if (validGamer == null)
                throw new GamerPrivilegeException();

            gamers.Add(validGamer);

            try
            {
                // Passes null for the search properties, so any player match session can be
                // returned.
                IAsyncResult result = NetworkSession.BeginFind(
                    NetworkSessionType.PlayerMatch, gamers, null, null, null);

                // Make the busy screen.
                NetworkBusyScreen busyScreen = 
                    new NetworkBusyScreen("Searching for a session...", result);

                busyScreen.OperationCompleted +=
                    new EventHandler<OperationCompletedEventArgs>(QuickMatchSearchCompleted);

                ScreenManager.AddScreen(busyScreen);
            }
            catch (Microsoft.Xna.Framework.GamerServices.NetworkException e)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("Failed searching for the session.");
                messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(messageBox);
                Console.WriteLine("Failed to search for session:  " + e.Message);
            }
            catch (GamerPrivilegeException e)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("You do not have permission to search for a session.");
                messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(messageBox);
                Console.WriteLine("Insufficient privilege to search for session:  " + e.Message);
            }
        }

        /// <summary>
        /// Creates a session of the given type hosted by the controlling player, sized to
        /// World.MaximumPlayers with no private slots.
        /// </summary>
        private void CreateSession(NetworkSessionType sessionType)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>();

            SignedInGamer validGamer =
                Gamer.SignedInGamers[WorldRules.controllingPlayer];
            if (validGamer == null)
                throw new GamerPrivilegeException();

            gamers.Add(validGamer);

            try
            {
                // Arguments are the session type, the local gamers, the maximum gamer count, zero
                // private slots, and null properties, callback and state.
                IAsyncResult result = NetworkSession.BeginCreate(
                    sessionType, gamers, World.MaximumPlayers, 0, null, null, null);

                // Make the busy screen.
                NetworkBusyScreen busyScreen = 
                    new NetworkBusyScreen("Creating a session...", result);

                busyScreen.OperationCompleted +=
                    new EventHandler<OperationCompletedEventArgs>(SessionCreated);

                // SessionCreated finishes the creation when the busy screen reports completion.
                ScreenManager.AddScreen(busyScreen);
            }
            catch (Microsoft.Xna.Framework.GamerServices.NetworkException e)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("Failed creating the session.");
                messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(messageBox);
                Console.WriteLine("Failed to create session:  " + e.Message);
            }
            catch (GamerPrivilegeException e)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("You do not have permission to create a session.");
                messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(messageBox);
                Console.WriteLine("Insufficient privilege to create session:  " + e.Message);
            }
        }

        /// <summary>
        /// Opens the search results screen first, then starts a search whose completion is routed
        /// straight to that screen's SessionsFound handler.
        /// </summary>
        private void FindSession(NetworkSessionType sessionType)
        {
            // open the search screen
            SearchResultsScreen searchResults = new SearchResultsScreen(sessionType);
            // The results screen gets the same ScreenManager before it is added to the stack.
            searchResults.ScreenManager = ScreenManager;
            ScreenManager.AddScreen(searchResults);

            List<SignedInGamer> gamers = new List<SignedInGamer>();

            SignedInGamer validGamer =
                Gamer.SignedInGamers[WorldRules.controllingPlayer];
            if (validGamer == null)
                throw new GamerPrivilegeException();

            gamers.Add(validGamer);

            try
            {
                // Searches the given session type with no extra properties, so every available
                // session of that type is returned.
                IAsyncResult result = NetworkSession.BeginFind(
                    sessionType, gamers, null, null, null);

                // Make the busy screen.
                NetworkBusyScreen busyScreen = 
                    new NetworkBusyScreen("Searching for a session...", result);

                // The completion handler belongs to the results screen, so this screen does not
                // see the found sessions.
                busyScreen.OperationCompleted +=
                    new EventHandler<OperationCompletedEventArgs>(searchResults.SessionsFound);

                ScreenManager.AddScreen(busyScreen);
            }
            catch (Microsoft.Xna.Framework.GamerServices.NetworkException e)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("Failed searching for the session.");
                messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(messageBox);
                Console.WriteLine("Failed to search for session:  " + e.Message);
            }
            catch (GamerPrivilegeException e)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("You do not have permission to search for a session.");
                messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(messageBox);
                Console.WriteLine("Insufficient privilege to search for session:  " + e.Message);
            }
        }

        /// <summary>
        /// Finishes the quick match search and, if at least one session was found, starts joining
        /// the first in the collection.
        /// </summary>
        void QuickMatchSearchCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                // EndFind is inside the outer try, so a failed search is reported by the filtered
                // catch at the end with the exception's own message.
                AvailableNetworkSessionCollection availableSessions =
                    NetworkSession.EndFind(e.AsyncResult);

                // verify there were matches
                if (availableSessions != null && availableSessions.Count > 0)
                {
                    // join the first match
                    try
                    {
                        // Index 0 is the first session in the collection returned by the search;
                        // no ranking is applied here.
                        IAsyncResult result = NetworkSession.BeginJoin(
                            availableSessions[0], null, null);

                        // Make the busy screen.
                        NetworkBusyScreen busyScreen =
                            new NetworkBusyScreen("Joining the session...", result);

                        busyScreen.OperationCompleted +=
                            new EventHandler<OperationCompletedEventArgs>(QuickMatchSessionJoined);

                        // QuickMatchSessionJoined completes the join when the busy screen
                        // finishes.
                        ScreenManager.AddScreen(busyScreen);
                    }
                    catch (Microsoft.Xna.Framework.GamerServices.NetworkException ex)
                    {
                        MessageBoxScreen messageBox = new MessageBoxScreen("Failed joining the session.");
                        messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                        messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                        ScreenManager.AddScreen(messageBox);
                        Console.WriteLine("Failed to join session:  " + ex.Message);
                    }
                    catch (GamerPrivilegeException ex)
                    {
                        MessageBoxScreen messageBox = new MessageBoxScreen("You do not have permission to join a session.");
                        messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                        messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                        ScreenManager.AddScreen(messageBox);
                        Console.WriteLine("Insufficient privilege to join session:  " + ex.Message);
                    }
                }
                else
                {
                    // Make a popup to inform the user of no found matches
                    MessageBoxScreen messageBox = new MessageBoxScreen("No matches were found.");
                    messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                    messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                    ScreenManager.AddScreen(messageBox);
                }
            }
            catch (Exception ex) when (ex is GamerPrivilegeException || ex is Microsoft.Xna.Framework.GamerServices.NetworkException)
            {
                // Only privilege and network exceptions are caught here; the filter lets any other
                // exception propagate.
                MessageBoxScreen messageBox = new MessageBoxScreen(ex.Message);
                messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(messageBox);
            }
        }

        /// <summary>
        /// Finishes session creation; both catches leave networkSession null, so a failure shows a
        /// message and no lobby opens.
        /// </summary>
        void SessionCreated(object sender, OperationCompletedEventArgs e)
        {
            NetworkSession networkSession = null;

            try
            {
                networkSession = NetworkSession.EndCreate(e.AsyncResult);
            }
            catch (Microsoft.Xna.Framework.GamerServices.NetworkException ex)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("Failed creating the session.");
                messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(messageBox);
                Console.WriteLine("Failed to create session:  " + ex.Message);
            }
            catch (GamerPrivilegeException ex)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("You do not have permission to create a session. " + ex.Message);
                messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(messageBox);
                Console.WriteLine("Insufficient privilege to create session:  " + ex.Message);
            }

            if (networkSession != null)
            {
                // Host migration is allowed and join-in-progress is not, and both are set before
                // the lobby screen is pushed.
                networkSession.AllowHostMigration = true;
                networkSession.AllowJoinInProgress = false;
                
                LoadLobbyScreen(networkSession);
            }
        }

        /// <summary>
        /// Finishes the quick match join and, on success, goes straight to the lobby without
        /// changing session settings.
        /// </summary>
        void QuickMatchSessionJoined(object sender, OperationCompletedEventArgs e)
        {
            NetworkSession networkSession = null;

            try
            {
                networkSession = NetworkSession.EndJoin(e.AsyncResult);
            }
            catch (Microsoft.Xna.Framework.GamerServices.NetworkException ex)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("Failed joining the session.");
                messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(messageBox);
                Console.WriteLine("Failed to join session:  " + ex.Message);
            }
            catch (GamerPrivilegeException ex)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("You do not have permission to join a session.");
                messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(messageBox);
                Console.WriteLine("Insufficient privilege to join session:  " + ex.Message);
            }

            if (networkSession != null)
            {
                LoadLobbyScreen(networkSession);
            }
        }

        /// <summary>
        /// Builds the lobby for a session, assigns this screen's ScreenManager to it, and adds it
        /// to the stack; a null session does nothing.
        /// </summary>
        private void LoadLobbyScreen(NetworkSession networkSession)
        {
            if (networkSession != null)
            {
                LobbyScreen lobbyMenu = new LobbyScreen(networkSession);
                lobbyMenu.ScreenManager = ScreenManager;
                ScreenManager.AddScreen(lobbyMenu);
            }
        }
        /// <summary>
        /// Finishes joining an invited session; unlike the other handlers, it catches every
        /// exception type.
        /// </summary>
        void InvitedSessionJoined(object sender, OperationCompletedEventArgs e)
        {
            NetworkSession networkSession = null;

            try
            {
                networkSession = NetworkSession.EndJoinInvited(e.AsyncResult);
            }
            catch (NetworkSessionJoinException ex)
            {
                // A join exception carries a JoinError value, whose name is shown to the player
                // inside the failure message.
                MessageBoxScreen messageBox = new MessageBoxScreen("Failed joining the session (" +
                    ex.JoinError.ToString() + ").");
                messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(messageBox);
                Console.WriteLine("Failed to join session:  " + ex.Message);
            }
            catch (Exception ex)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("Failed joining the session (" +
                    ex.Message + ").");
                messageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                messageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(messageBox);
                Console.WriteLine("Failed to join session:  " + ex.Message);
            }

            if (networkSession != null)
            {
                LobbyScreen lobbyMenu = new LobbyScreen(networkSession);
                lobbyMenu.ScreenManager = ScreenManager;
                ScreenManager.AddScreen(lobbyMenu);
            }
        }

        /// <summary>
        /// Every error box routes both Accepted and Cancelled here, and the body is empty, so
        /// dismissing a box triggers no further action from this screen.
        /// </summary>
        void FailedMessageBox(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Draws the header above and the tagline below the menu, sliding them apart and fading
        /// them with the screen transition, then lets the base class draw the entries.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Screen res
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 size = new Vector2(viewport.Width, viewport.Height);

            // Squaring the transition position makes the slide ease in; for example a position of
            // 0.5 gives 0.25, which moves each image 64 pixels.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // Calc title position
            Vector2 titlePos;
            // Centres the header horizontally near the top; in a 1280 by 720 viewport with a
            // 512-pixel-wide texture this gives x = 384 and y = 32.4.
            titlePos = new Vector2((size.X - titleTexture.Width) / 2, size.Y * .045f);
            // The header slides upward while the tagline slides downward by the same amount, so
            // the two move apart during the transition.
            titlePos.Y -= transitionOffset * 256;

            // Calc tagline position
            Vector2 tagLinePos;
            tagLinePos = new Vector2((size.X - tagLineTexture.Width) / 2, size.Y * .76f);
            tagLinePos.Y += transitionOffset * 256;

            Color tintColor = Color.White;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            // Draw game title
            spriteBatch.Draw(titleTexture, titlePos,
                new Color((int)tintColor.R, (int)tintColor.G,
                (int)tintColor.B, (int)TransitionAlpha));

            // The tagline uses the same white tint and transition alpha as the header, so both
            // fade together.
            spriteBatch.Draw(tagLineTexture, tagLinePos,
                new Color((int)tintColor.R, (int)tintColor.G,
                (int)tintColor.B, (int)TransitionAlpha));

            spriteBatch.End();

            base.Draw(gameTime);
        }

        #endregion
    }
}
