using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Net = Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using GameStateManagement;
using DalvaVo;
namespace DalvaVo
{
    public class SinglePlayMenuScreen : MenuScreen
    {

        #region NetworkPlayMenu private

        Texture2D titleTexture;
        Texture2D tagLineTexture;

            enum NetworkPlayMenuState
            {
                Empty,
                SignedOut,
                SignedInLocal,
                SignedInLive
            }

            NetworkPlayMenuState state = NetworkPlayMenuState.Empty;
            NetworkPlayMenuState State
            {
                get { return state; }
                set
                {
                    // The menu is rebuilt when the sign-in state changes, when trial mode flips,
                    // or when updateState forces it; otherwise assigning the same state each frame
                    // leaves the entries untouched.
                    if ((state != value) || (Guide.IsTrialMode != trialMode) || updateState)
                    {
                        updateState = false;
                        state = value;
                        trialMode = Guide.IsTrialMode;
                        // Update can assign State before the base menu has its entry list, so the
                        // rebuild is skipped while MenuEntries is null.
                        if (MenuEntries != null)
                        {

                            // Empty has no case, so setting it leaves whatever entries were there.
                            // Each other case keeps "Exit" at index 1, which OnSelectEntry relies
                            // on.
                            switch (state)
                            {
                                case NetworkPlayMenuState.SignedInLive:
                                    MenuEntries.Clear();
                                    MenuEntries.Add("Play Now");
                                    MenuEntries.Add("Exit");
                                    break;
                                case NetworkPlayMenuState.SignedInLocal:
                                    MenuEntries.Clear();
                                    MenuEntries.Add("Play Now");
                                    MenuEntries.Add("Exit");
                                    break;
                                case NetworkPlayMenuState.SignedOut:
                                    MenuEntries.Clear();
                                    MenuEntries.Add("Sign In To Play");
                                    MenuEntries.Add("Exit");
                                    break;

                            }
                        }
                    }
                }
            }

            bool trialMode;
            bool updateState;

            #endregion

        #region Initialization

        /// <summary>
        /// Constructor for the SinglePlayMenuScreen.
        /// </summary>
        /// 
        public SinglePlayMenuScreen()
        {
            // Short fade in and a longer fade out, both read by Draw through TransitionPosition
            // and TransitionAlpha.
            this.TransitionOnTime = TimeSpan.FromSeconds(.1);
            this.TransitionOffTime = TimeSpan.FromSeconds(.5);

            //we want to know when we are in Trial mode so we can
            //update and hect permissions
            trialMode = Guide.IsTrialMode;
            updateState = false;
        }
            
        /// <summary>
        /// Load the SinglePlayMenuScreen.
        /// </summary>
                    
        public override void LoadContent()
        {
            titleTexture = ScreenManager.Game.Content.Load<Texture2D>(
                "Textures/Headers/SpacePiranhaHeader01");
            tagLineTexture = ScreenManager.Game.Content.Load<Texture2D>(
                "Textures/Headers/MainMenuTagline01");
            base.LoadContent();

        }
                    
        #endregion

        #region Update and Draw
                
        /// <summary>
        /// Update the State variable.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game timing state.</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                           bool coveredByOtherScreen)
        {
            // Reset every frame so the base menu draws its entries 200 pixels higher than its
            // default.
            menuYOffset = -200;
            bool liveGamerSignedIn = false;
            bool localGamerSignedIn = false;

            // Update state variable
            if (Gamer.SignedInGamers.Count > 0)
            {
                
                // Look for the controlling player among the signed in gamers.
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    // Only the pad recorded on the splash screen counts; other signed-in gamers do
                    // not change the menu.
                    if (gamer.PlayerIndex == WorldRules.controllingPlayer)
                    {
                        if (gamer.IsSignedInToLive)
                        {
                            liveGamerSignedIn = true;
                            State = NetworkPlayMenuState.SignedInLive;
                        }
                        else
                        {
                            localGamerSignedIn = true;
                            State = NetworkPlayMenuState.SignedInLocal;
                        }
                    }

                }

                // The controlling player is not signed in
                if (!liveGamerSignedIn && !localGamerSignedIn)
                {
                    // Gamers are signed in, but none on the controlling pad, so the player is
                    // treated as signed out.
                    State = NetworkPlayMenuState.SignedOut;
                }

            }
            else
            {
                State = NetworkPlayMenuState.SignedOut;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        #endregion


        #region Handle Input
                
        // Event handler for selecting a menu entry at given index.
        
        protected override void OnSelectEntry(int entryIndex)
        {
            // Entry indexes match the lists built in the State setter; index 0 is the action and
            // index 1 is always Exit.
            switch (state)
            {
                case NetworkPlayMenuState.SignedInLive:
                    switch (entryIndex)
                    {
                        case 0:
                            CreateSession(Net.NetworkSessionType.Local);
                            break;
                        case 1:
                            OnCancel();
                            break;
                    }
                    break;

                case NetworkPlayMenuState.SignedInLocal:
                    switch (entryIndex)
                    {
                        case 0:
                            CreateSession(Net.NetworkSessionType.Local);
                            break;
                        case 1:
                            OnCancel();
                            break;
                    }
                    break;

                case NetworkPlayMenuState.SignedOut:
                    switch (entryIndex)
                    {
                        // sign the gamer in
                        case 0:
                                // ShowSignIn throws if the Guide is already open, so repeated
                                // presses while it is up are ignored. Sign-in is then picked up by
                                // Update on a later frame, not here.
                                if (!Guide.IsVisible)
                                {
                                    // Asks for one profile and allows local profiles as well as
                                    // Live ones.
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

        private void ShowOffer()
        {
            Guide.ShowMarketplace(Gamer.SignedInGamers[PlayerIndex.One].PlayerIndex);
        }

        protected override void OnCancel()
        {
                // This screen leaves and the main menu is pushed in its place, so the back button
                // and Exit both return there.
                ExitScreen();
                
                ScreenManager.AddScreen(new MainMenuScreen());

        }
                
        #endregion
      
        #region Network Session
            
        /// <summary>
        /// Updates the rich presence for all signed in gamers.
        /// </summary>
        /// <remarks>Presences for unsigned in gamers are ignored.</remarks>
        public override void UpdatePresence()
        {
            // Presence is a Live feature, so local-only profiles are skipped.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.IsSignedInToLive)
                {
                    gamer.Presence.PresenceMode = GamerPresenceMode.AtMenu;

                }
            }
        }

        /// <summary>
        /// Attempts to create a network session of the specified type.
        /// </summary>
        /// <param name="sessionType">The session type to create.</param>
        private void CreateSession(Net.NetworkSessionType sessionType)
        {
            // Create a list of local gamers.
            List<SignedInGamer> localGamers = new List<SignedInGamer>();

            IAsyncResult result;
            try
            {
                // Indexing SignedInGamers by a PlayerIndex gives null when that pad has no profile; a
                // GamerPrivilegeException is thrown here so the catch below shows the permission
                // message.
                SignedInGamer gamer = Gamer.SignedInGamers[WorldRules.controllingPlayer];
                if (gamer == null)
                    throw new GamerPrivilegeException();

                localGamers.Add(gamer);

                // Make sure we can create a session.
                // NetworkSession.BeginCreate begins the asynchronous part of the
                // network session creation process. This method takes parameters that
                // define the type of session to create, the maximum number of
                // local gamers, the maximum number of players, and the network session
                // properties to use.
                // Only the controlling gamer is passed as a local player. One of the
                // World.MaximumPlayers slots is reserved as private.
                result = Net.NetworkSession.BeginCreate(sessionType,
                    localGamers,
                    World.MaximumPlayers,
                    1, // privateGamerSlots  
                    null, // properties
                    null,
                    null);

                // Run the "Creating a session..." status screen
                NetworkBusyScreen sessionCreatingScreen = new
                	NetworkBusyScreen("Creating a session...", result);
                // The busy screen waits for the async result and calls SessionCreated when it
                // finishes, so EndCreate runs there and not here.
                sessionCreatingScreen.OperationCompleted +=
                    new EventHandler<OperationCompletedEventArgs>(SessionCreated);
                ScreenManager.AddScreen(sessionCreatingScreen);
            }
            catch (Microsoft.Xna.Framework.GamerServices.NetworkException e)
            {
                MessageBoxScreen messageBox = new 
                	MessageBoxScreen("Failed creating the session.");
                messageBox.Accepted += FailedMessageBox;
                messageBox.Cancelled += FailedMessageBox;
                this.ScreenManager.AddScreen(messageBox);

                // Console output is for debugging only; the message box is what the player sees.
                Console.WriteLine("Failed to create session:  " + e.Message);
            }
            catch (GamerPrivilegeException e)
            {
                MessageBoxScreen messageBox = new 
                	MessageBoxScreen("You do not have permission to create a session.");
                messageBox.Accepted += FailedMessageBox;
                messageBox.Cancelled += FailedMessageBox;
                this.ScreenManager.AddScreen(messageBox);

                Console.WriteLine("Insufficient privilege to create session:  " + 
                	e.Message);
            }
        }

        /// <summary>
        /// Event handler notifies us when the newly created session
        /// completes and becomes available to us.
        /// </summary>
        private void SessionCreated(object sender, OperationCompletedEventArgs e)
        {

            // Stays null if EndCreate throws, which skips the setup below after the error box is
            // shown.
            Net.NetworkSession networkSession = null;
            try
            {
                networkSession = Microsoft.Xna.Framework.Net.NetworkSession.EndCreate(
                    e.AsyncResult);
            }
            catch (Microsoft.Xna.Framework.GamerServices.NetworkException ex)
            {
                MessageBoxScreen messageBox = new 
                	MessageBoxScreen("Failed creating the session.");
                messageBox.Accepted += FailedMessageBox;
                messageBox.Cancelled += FailedMessageBox;
                this.ScreenManager.AddScreen(messageBox);

                Console.WriteLine("Failed to create session:  " + ex.Message);
            }
            catch (GamerPrivilegeException ex)
            {
                MessageBoxScreen messageBox = new 
                	MessageBoxScreen("You do not have permission to create a session. "
                	+ ex.Message);
                messageBox.Accepted += FailedMessageBox;
                messageBox.Cancelled += FailedMessageBox;
                this.ScreenManager.AddScreen(messageBox);

                Console.WriteLine("Insufficient privilege to create session:  " + 
                	ex.Message);
            }

            // If we have successfully created a session...
            if (networkSession != null)
            {
                // Configure the session.
                networkSession.AllowHostMigration = true;

                // Do not allow players to join after the game has started.
                networkSession.AllowJoinInProgress = false;
                // Display the lobby screen
                LoadLobbyScreen(networkSession);
            }
        }
            
        /// <summary>
        /// Displays the lobby screen for the newly created session.
        /// </summary>
        private void LoadLobbyScreen(Net.NetworkSession networkSession)
        {
            // MaxGamers is capped at two even though the session was created for
            // World.MaximumPlayers.
            if (networkSession != null)
            {
                // only let in as many as we can have here
                networkSession.MaxGamers = 2; // two players max in single player.

                // create the lobby screen
                SPLobbyScreen lobby = new SPLobbyScreen(networkSession);
                // Assigned before AddScreen so the lobby has its manager from the start.
                lobby.ScreenManager = this.ScreenManager;
                // add the screen
                this.ScreenManager.AddScreen(lobby);
            }
        }
        /// <summary>
        /// Event handler noifies us if creating a session fails.
        /// </summary>
        private void FailedMessageBox(object sender, EventArgs e)
        {

        }
            
        #endregion

            #region Draw
            /// <summary>
            /// Draw the SinglePlayMenuScreen.
            /// </summary>
            /// <param name="gameTime">Snapshot of the game timing state.</param>
        
        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 titlePosition = new Vector2(viewportSize.X / 2, 
                viewportSize.Y * .12f);

            // The title slides onto the screen
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            if (ScreenState == ScreenState.TransitionOn)
                titlePosition.Y += transitionOffset * 256;
            else
                titlePosition.Y += transitionOffset * 512;
            // Centred on the X axis; for a 1280-wide viewport and a 600-wide texture X is 340. Y
            // sits at 4.5% of the height, and the title moves up off-screen while the tagline
            // moves down.
            Vector2 titleOrigin = new Vector2((viewportSize.X - titleTexture.Width) / 2, 
                (viewportSize.Y*.045f));
            Vector2 taglineOrigin = new Vector2((viewportSize.X - tagLineTexture.Width) / 2,
                (viewportSize.Y * .76f));
            titleOrigin.Y -= transitionOffset * 256;

            taglineOrigin.Y += transitionOffset * 256;
            // Tint the text gradually during transitions
            float alpha = TransitionAlpha / 255f;
            Color color = Color.White;
            Color titleColor = color * alpha;

            ScreenManager.SpriteBatch.Begin();
            ScreenManager.SpriteBatch.Draw(titleTexture, titleOrigin, titleColor);
            ScreenManager.SpriteBatch.Draw(tagLineTexture, taglineOrigin, titleColor);

            ScreenManager.SpriteBatch.End();
            base.Draw(gameTime);
        }
        #endregion
    }
}
