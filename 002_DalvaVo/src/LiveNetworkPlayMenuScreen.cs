/*
 * Shows the network play menu, rebuilding its entries from the sign-in status of the controlling
 * player, and turns a chosen entry into an Xbox LIVE sign-in prompt, a quick match, a hosted
 * session or a session search. Update finds the controlling player among the signed-in gamers and
 * assigns the State property, whose setter rewrites MenuEntries only when the state or trial mode
 * has changed. OnSelectEntry reads the same state to map an entry index to an action, so the entry
 * order in the setter and the index cases must agree. Each session action starts an asynchronous
 * NetworkSession call, pushes a NetworkBusyScreen that waits on it, and chains through its
 * OperationCompleted event to a handler that ends the call and opens a LobbyScreen or a message
 * box.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace DalvaVo
{
    /// <summary>
    /// The network play sub-menu, where the player jumps into network 
    /// games either online or via a system link.
    /// </summary>
    public class LiveNetworkPlayMenuScreen : MenuScreen
    {
        #region State

        /// <summary>
        /// Which set of menu entries is showing; Empty is only the starting value and has no case
        /// in the setter, so it never produces entries.
        /// </summary>
        private enum NetworkPlayMenuState
        {
            Empty,
            SignedOut,
            SignedInLocal,
            SignedInLive
        }

        /// <summary>
        /// Update assigns this every frame, so the setter has to filter out repeated values or the
        /// menu would be cleared and refilled sixty times a second.
        /// </summary>
        NetworkPlayMenuState State
        {
            get { return state; }
            set
            {
                // we want to update the menu even if the state is the same, if the user
                // switched from full to trial mode for example.
                if ((state != value) ||
                    (trialMode != Guide.IsTrialMode) ||
                    updateState)
                {
                    // Cleared before rebuilding so a forced refresh happens once, not on every
                    // later assignment.
                    updateState = false;
                    state = value;
                    // Remembering the trial mode that was current at rebuild lets the next
                    // assignment detect a switch between trial and full mode.
                    trialMode = Guide.IsTrialMode;
                    // If MenuEntries is still null the new state is recorded but no entries are
                    // built; the menu then fills only when a later assignment sees a change again.
                    if (MenuEntries != null)
                    {
                        switch (state)
                        {
                            case NetworkPlayMenuState.SignedInLive:

                                // The order added here is the index order OnSelectEntry relies on:
                                // 0 quick match, 1 host, 2 join, 3 exit.
                                MenuEntries.Clear();
                                MenuEntries.Add("Quick Match");
                                MenuEntries.Add("Host Xbox LIVE Session");
                                MenuEntries.Add("Join Xbox LIVE Session");      
                                MenuEntries.Add("Exit");
                                break;
                            case NetworkPlayMenuState.SignedInLocal:

                                // A locally signed-in profile without LIVE gets the same two
                                // entries as a signed-out player, since network play needs a LIVE
                                // sign-in either way.
                                MenuEntries.Clear();
                                MenuEntries.Add("Sign In To XBOX Live");          
                                MenuEntries.Add("Exit");                               
                                break;
                            case NetworkPlayMenuState.SignedOut:

                                MenuEntries.Clear();
                                MenuEntries.Add("Sign In To XBOX Live");
                                MenuEntries.Add("Exit");
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The active gamer for the menu screen. We store this so on Xbox 360 if the system is not full,
        /// we keep taking input from the player who started the title and not if two people pressed
        /// start at the same time.
        /// </summary>
        Gamer activeGamer = null;
        /// <summary>
        /// Backing field for State, compared against each new value so the menu is rebuilt only on
        /// change.
        /// </summary>
        NetworkPlayMenuState state = NetworkPlayMenuState.Empty;
        #endregion

        #region Texture Fields

        /// <summary>
        /// Loaded in LoadContent and drawn at the top of the screen; Draw uses its width to centre
        /// it.
        /// </summary>
        Texture2D titleTexture;
        /// <summary>
        /// Loaded in LoadContent and drawn near the bottom of the screen, centred by its width.
        /// </summary>
        Texture2D tagLineTexture;
        #endregion

        #region private Fields
        /// <summary>
        /// Last value of Guide.IsTrialMode seen by the State setter; a difference from the current
        /// value forces a menu rebuild.
        /// </summary>
        bool trialMode;
        /// <summary>
        /// When true, the next State assignment rebuilds the menu even if state and trial mode are
        /// unchanged; the setter resets it to false.
        /// </summary>
        private bool updateState;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public LiveNetworkPlayMenuScreen()
        {
            // The screen fades in over one second but leaves instantly.
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);

            // Seeded from the Guide so that the first State assignment does not count a trial-mode
            // change on its own.
            trialMode = Guide.IsTrialMode;
            updateState = false;
        }

        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            // Both textures must be loaded before Draw runs, since Draw reads their widths.
            titleTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/MultiplayerHeader01");
            tagLineTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/MainMenuTagline01");

            // Called after the textures so the base MenuScreen can load its own content.
            base.LoadContent();
        }

        

        #endregion

        #region Update
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Reset every frame, so this screen always places its entries 200 units higher than
            // the base default.
            this.menuYOffset = -200;

            bool foundLiveGamer = false;
            bool foundLocalGamer = false;

            // With no signed-in gamers at all the loop below is skipped and the menu falls
            // straight to the signed-out entries.
            if (SignedInGamer.SignedInGamers.Count > 0)
            {
                foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
                {
                    // Only the gamer on WorldRules.controllingPlayer counts; another profile
                    // signed in on a different controller does not change the menu.
                    if ( gamer.PlayerIndex == WorldRules.controllingPlayer)
                    {
                        activeGamer = gamer;

                        if (gamer.IsSignedInToLive)
                        {
                            foundLiveGamer = true;
                            // Assigning State here is cheap when nothing changed, because the
                            // setter returns without touching MenuEntries.
                            State = NetworkPlayMenuState.SignedInLive;
                        }
                        else
                        {
                            foundLocalGamer = true;
                            State = NetworkPlayMenuState.SignedInLocal;
                        }
                    }
                }

                // Reached when gamers are signed in but none of them on the controlling
                // controller, for example a single profile on player two while player one is in
                // control.
                if (!foundLiveGamer && !foundLocalGamer)
                    State = NetworkPlayMenuState.SignedOut;
            }
            else
                State = NetworkPlayMenuState.SignedOut;

            // Called last so the base menu updates with the entries just set for this frame.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// This gamer has selected a new network play option.
        /// </summary>    
        protected override void OnSelectEntry(int entryIndex)
        {
            // Reads the backing field, which Update has already set this frame, so the index is
            // interpreted against the entries currently on screen.
            switch (state)
            {
                case NetworkPlayMenuState.SignedInLive:
                    {
                        switch (entryIndex)
                        {
                            // For example choosing the second entry (index 1) while signed in to
                            // LIVE hosts a new player match.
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
                                OnCancel();
                                break;
                        }

                        break;
                    }
                case NetworkPlayMenuState.SignedInLocal:
                    {
                        switch (entryIndex)
                        {
                            case 0:
                                // Skipped while the Guide is already open, so a second press does
                                // not try to open another sign-in pane on top of it.
                                if (!Guide.IsVisible)
                                {
                                    // Asks for one sign-in pane and allows local profiles as well
                                    // as LIVE ones; once a LIVE profile signs in, Update switches
                                    // the menu to the LIVE entries.
                                    Guide.ShowSignIn(1, false);
                                }
                                break;
                            case 1:
                                OnCancel();
                                break;                           
                        }

                        break;
                    }
                case NetworkPlayMenuState.SignedOut:
                    {
                        switch (entryIndex)
                        {
                            case 0:
                                if (!Guide.IsVisible)
                                {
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
        }

        void ShowOffer()
        {
            // the UI will take it from here
            Guide.ShowMarketplace(SignedInGamer.SignedInGamers[PlayerIndex.One].PlayerIndex);
        }

        /// <summary>
        /// Replaces this screen with a fresh main menu rather than returning to an earlier screen
        /// instance.
        /// </summary>
        protected override void OnCancel()
        { 
            ExitScreen();
            this.ScreenManager.AddScreen(new MainMenuScreen());
        }

        /// <summary>
        /// Marks every LIVE-signed-in gamer, not just the controlling one, as being at a menu.
        /// </summary>
        public override void UpdatePresence()
        {
            // Update presence for all signed in gamers that are using live.
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (gamer.IsSignedInToLive)
                {
                    gamer.Presence.PresenceMode = GamerPresenceMode.AtMenu;
                }
            }
        }
        #endregion

        
        #region Session Methods

        /// <summary>
        /// Searches for a session to join as a quick match.
        /// </summary>
        void QuickMatchSession()
        {
                        // Session calls take a list of local gamers; only the controlling player
                        // is put in it.
                        List<SignedInGamer> gamers = new List<SignedInGamer>();

                        SignedInGamer signedInGamer = SignedInGamer.SignedInGamers[WorldRules.controllingPlayer];

                // This check sits before the try, so the exception thrown here is not handled by
                // the catch blocks below and goes to the caller.
                if (signedInGamer == null)
                    throw new GamerPrivilegeException();

                gamers.Add(signedInGamer);

                try
                {
                    // Starts an asynchronous search for player matches with no search properties
                    // and no callback; the busy screen waits on the returned result instead.
                    IAsyncResult asyncResult = NetworkSession.BeginFind(NetworkSessionType.PlayerMatch, gamers, null, null, null);
                    NetworkBusyScreen busyScreen = new NetworkBusyScreen("Searching for a session...", asyncResult);
                    // When the search finishes, QuickMatchSearchCompleted takes over and joins the
                    // first session found.
                    busyScreen.OperationCompleted += new EventHandler<OperationCompletedEventArgs>(QuickMatchSearchCompleted);
                    ScreenManager.AddScreen(busyScreen);
                }
                catch (NetworkException e)
                {
                    // Both failure paths show a message box wired to the empty FailedMessageBox
                    // handler, so dismissing it only closes it and leaves this menu active.
                    MessageBoxScreen failedMessageBox = new MessageBoxScreen("Failed searching for the session.");
                    failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                    failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                    ScreenManager.AddScreen(failedMessageBox);

                    Console.WriteLine("Failed to search for session:  " + e.Message);
                }
                catch (GamerPrivilegeException e)
                {
                    MessageBoxScreen failedMessageBox = new MessageBoxScreen("You do not have permission to search for a session.");
                    failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                    failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                    ScreenManager.AddScreen(failedMessageBox);

                    Console.WriteLine("Insufficient privilege to search for session:  " + e.Message);
                }
            
        }

        /// <summary>
        /// Hosts a session of the given type for the controlling player and, through
        /// SessionCreated, opens the lobby once creation finishes.
        /// </summary>
        void CreateSession(NetworkSessionType sessionType)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>();

            SignedInGamer signedInGamer = SignedInGamer.SignedInGamers[WorldRules.controllingPlayer];
            if (signedInGamer == null)
                throw new GamerPrivilegeException();

            gamers.Add(signedInGamer);

            try
            {
                // The arguments are the session type, the local gamer list, World.MaximumPlayers
                // as the player limit, zero private slots, no session properties, and no callback
                // or state object.
                IAsyncResult asyncResult = NetworkSession.BeginCreate(sessionType, gamers,
                    World.MaximumPlayers, 0, null,
                    null, null);
                NetworkBusyScreen busyScreen = new NetworkBusyScreen("Creating a session...", asyncResult);
                // SessionCreated ends the call with this same async result and sets up the
                // session.
                busyScreen.OperationCompleted += new EventHandler<OperationCompletedEventArgs>(SessionCreated);
                ScreenManager.AddScreen(busyScreen);
            }
            catch (NetworkException e)
            {

                MessageBoxScreen failedMessageBox = new MessageBoxScreen("Failed creating the session.");
                failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(failedMessageBox);

                Console.WriteLine("Failed to create session:  " + e.Message);
            }
            catch (GamerPrivilegeException e)
            {

                MessageBoxScreen failedMessageBox = new MessageBoxScreen("You do not have permission to create a session.");
                failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(failedMessageBox);

                Console.WriteLine("Insufficient privilege to create session:  " + e.Message);
            }
        }

        void FindSession(NetworkSessionType sessionType)
        {
            // The results screen is pushed before the busy screen so it sits underneath and
            // becomes visible once the busy screen closes.
            SearchResultsScreen resultsScreen = new SearchResultsScreen(sessionType);
            // ScreenManager is set before AddScreen so the results screen already has it when it
            // is added.
            resultsScreen.ScreenManager = this.ScreenManager;
            ScreenManager.AddScreen(resultsScreen);

            List<SignedInGamer> gamers = new List<SignedInGamer>();

            // only use the active gamer
            SignedInGamer signedInGamer = SignedInGamer.SignedInGamers[WorldRules.controllingPlayer];
            if (signedInGamer == null)
                throw new GamerPrivilegeException();

            gamers.Add(signedInGamer);

            try
            {
                IAsyncResult asyncResult = NetworkSession.BeginFind(sessionType, gamers, null, null, null);
                NetworkBusyScreen busyScreen = new NetworkBusyScreen("Searching for a session...", asyncResult);
                // The search result goes straight to the results screen's SessionsFound handler
                // rather than to a method of this class.
                busyScreen.OperationCompleted += new EventHandler<OperationCompletedEventArgs>(resultsScreen.SessionsFound);
                ScreenManager.AddScreen(busyScreen);
            }
            catch (NetworkException e)
            {
                MessageBoxScreen failedMessageBox = new MessageBoxScreen("Failed searching for the session.");
                failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(failedMessageBox);

                Console.WriteLine("Failed to search for session:  " + e.Message);
            }
            catch (GamerPrivilegeException e)
            {
                MessageBoxScreen failedMessageBox = new MessageBoxScreen("You do not have permission to search for a session.");
                failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(failedMessageBox);

                Console.WriteLine("Insufficient privilege to search for session:  " + e.Message);
            }
        }

        /// <summary>
        /// Ends the quick-match search; with at least one session it joins the first one listed,
        /// otherwise it reports that nothing was found.
        /// </summary>
        void QuickMatchSearchCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                // EndFind must be given the same async result that BeginFind returned, which the
                // busy screen passes back in the event arguments.
                AvailableNetworkSessionCollection availableSessions = NetworkSession.EndFind(e.AsyncResult);

                if (availableSessions != null && availableSessions.Count > 0)
                {
                    try
                    {
                        // Always picks index 0; with three sessions found, the first one is joined
                        // and the other two are ignored.
                        IAsyncResult asyncResult = NetworkSession.BeginJoin(availableSessions[0], null, null);
                        NetworkBusyScreen busyScreen = new NetworkBusyScreen("Joining the session...", asyncResult);
                        busyScreen.OperationCompleted += new EventHandler<OperationCompletedEventArgs>(QuickMatchSessionJoined);
                        ScreenManager.AddScreen(busyScreen);
                    }
                    catch (NetworkException ex)
                    {
                        MessageBoxScreen failedMessageBox = new MessageBoxScreen("Failed joining the session.");
                        failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                        failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                        ScreenManager.AddScreen(failedMessageBox);

                        Console.WriteLine("Failed to join session:  " + ex.Message);
                    }
                    catch (GamerPrivilegeException ex)
                    {
                        MessageBoxScreen failedMessageBox = new MessageBoxScreen("You do not have permission to join a session.");
                        failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                        failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                        ScreenManager.AddScreen(failedMessageBox);

                        Console.WriteLine("Insufficient privilege to join session:  " + ex.Message);
                    }
                }
                else
                {
                    // An empty or null result is not an error, so it gets its own message instead
                    // of going through the catch blocks.
                    MessageBoxScreen failedMessageBox = new MessageBoxScreen("No matches were found.");
                    failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                    failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                    ScreenManager.AddScreen(failedMessageBox);
                }
            }
            catch (Exception ex) when (ex is GamerPrivilegeException || ex is NetworkException)
            {
                MessageBoxScreen failedMessageBox = new MessageBoxScreen(ex.Message);
                failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(failedMessageBox);
            }
        }

        /// <summary>
        /// Finishes session creation; any failure leaves networkSession null, so the lobby is
        /// opened only on success.
        /// </summary>
        void SessionCreated(object sender, OperationCompletedEventArgs e)
        {
            NetworkSession networkSession = null;
            try
            {
                networkSession = NetworkSession.EndCreate(e.AsyncResult);
            }
            catch (NetworkException ex)
            {
                MessageBoxScreen failedMessageBox = new MessageBoxScreen("Failed creating the session.");
                failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(failedMessageBox);

                Console.WriteLine("Failed to create session:  " + ex.Message);
            }
            catch (GamerPrivilegeException ex)
            {
                MessageBoxScreen failedMessageBox = new MessageBoxScreen("You do not have permission to create a session. " + ex.Message);
                failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(failedMessageBox);

                Console.WriteLine("Insufficient privilege to create session:  " + ex.Message);
            }

            if (networkSession != null)
            {
                // Host migration lets the session continue if the host leaves; join-in-progress is
                // turned off so players cannot enter once the game has started.
                networkSession.AllowHostMigration = true;
                networkSession.AllowJoinInProgress = false;
                LoadLobbyScreen(networkSession);
            }
        }

        /// <summary>
        /// Finishes the join started by a quick match and opens the lobby on success, mirroring
        /// SessionCreated without changing any session settings.
        /// </summary>
        void QuickMatchSessionJoined(object sender, OperationCompletedEventArgs e)
        {
            NetworkSession networkSession = null;
            try
            {
                networkSession = NetworkSession.EndJoin(e.AsyncResult);
            }
            catch (NetworkException ex)
            {
                MessageBoxScreen failedMessageBox = new MessageBoxScreen("Failed joining the session.");
                failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(failedMessageBox);

                Console.WriteLine("Failed to join session:  " + ex.Message);
            }
            catch (GamerPrivilegeException ex)
            {
                MessageBoxScreen failedMessageBox = new MessageBoxScreen("You do not have permission to join a session.");
                failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(failedMessageBox);

                Console.WriteLine("Insufficient privilege to join session:  " + ex.Message);
            }

            if (networkSession != null)
            {
                LoadLobbyScreen(networkSession);
            }
        }

        /// <summary>
        /// The null check repeats the callers' own checks, so it can also be called with a session
        /// that might be null.
        /// </summary>
        void LoadLobbyScreen(NetworkSession networkSession)
        {
            if (networkSession != null)
            {
                LobbyScreen lobby = new LobbyScreen(networkSession);
                // ScreenManager is assigned before AddScreen so the lobby can use it as soon as it
                // is added.
                lobby.ScreenManager = this.ScreenManager;
                ScreenManager.AddScreen(lobby);
            }
        }

        /// <summary>
        /// Ends a join that began from an invitation and opens the lobby on success.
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
                MessageBoxScreen failedMessageBox = new MessageBoxScreen("Failed joining the session (" + ex.JoinError + ").");
                failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(failedMessageBox);

                Console.WriteLine("Failed to join session:  " + ex.Message);
            }
            catch (Exception ex)
            {
                MessageBoxScreen failedMessageBox = new MessageBoxScreen("Failed joining the session (" + ex.Message + ").");
                failedMessageBox.Accepted += new EventHandler<EventArgs>(FailedMessageBox);
                failedMessageBox.Cancelled += new EventHandler<EventArgs>(FailedMessageBox);
                ScreenManager.AddScreen(failedMessageBox);

                Console.WriteLine("Failed to join session:  " + ex.Message);
            }

            if (networkSession != null)
            {
                LobbyScreen lobby = new LobbyScreen(networkSession);
                lobby.ScreenManager = this.ScreenManager;
                ScreenManager.AddScreen(lobby);
            }
        }

        /// <summary>
        /// Intentionally empty: it gives the message boxes an Accepted and Cancelled target that
        /// does nothing beyond the box closing.
        /// </summary>
        void FailedMessageBox(object sender, EventArgs e)
        {
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draw the network play menu screen with its header and tagline.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            // Holds the screen's horizontal centre and 12 percent of its height, then moves down
            // as the screen transitions.
            Vector2 titleOrigin = new Vector2(viewportSize.X / 2, viewportSize.Y * 0.12f);

            // offset for screen transition
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            if (ScreenState == ScreenState.TransitionOn)
                titleOrigin.Y += transitionOffset * 256;
            else
                titleOrigin.Y += transitionOffset * 512;

            // Centred horizontally: on a 1280 by 720 viewport a 512-wide title sits at x (1280 -
            // 512) / 2 = 384 and y 720 * 0.045 = 32.4.
            Vector2 titlePosition = new Vector2(((viewportSize.X - titleTexture.Width)) / 2, viewportSize.Y * 0.045f);
            Vector2 tagLinePosition = new Vector2(((viewportSize.X - tagLineTexture.Width)) / 2, viewportSize.Y * 0.76f);
            // The title moves up and the tagline down by the same amount, so both slide off-screen
            // in opposite directions as the transition position approaches 1.
            titlePosition.Y -= transitionOffset * 256;
            tagLinePosition.Y += transitionOffset * 256;



            Color color = Color.White;

            // Draw the title and tagline.
            ScreenManager.SpriteBatch.Begin();

            // The colour keeps white's RGB but takes TransitionAlpha as its alpha, so both
            // textures fade together with the screen transition.
            ScreenManager.SpriteBatch.Draw(titleTexture, titlePosition, new Color(color.R, color.G, color.B, TransitionAlpha));
            ScreenManager.SpriteBatch.Draw(tagLineTexture, tagLinePosition, new Color(color.R, color.G, color.B, TransitionAlpha));
            ScreenManager.SpriteBatch.End();

            // Drawn after the header and tagline so the menu entries from the base class appear on
            // top of them.
            base.Draw(gameTime);
        }
        #endregion
    }
}
