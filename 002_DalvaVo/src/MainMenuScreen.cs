/*
 * Runs the main menu, whose entries depend on whether the controlling player is signed out, signed
 * in locally, or signed in to Xbox LIVE. Each Update reads the signed-in gamer list and assigns
 * the State property, whose setter rebuilds the entry list. OnSelectEntry maps the chosen index
 * back to an action using that same state, so the order of entries in the setter and the case
 * numbers there must stay in step. Most selections set shared WorldRules values (bot count, player
 * limit, engagement type) before pushing the next screen. Invited sessions are joined
 * asynchronously through a busy screen whose completion opens a lobby.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using ProjectMercury.Renderers;
using Microsoft.Xna.Framework.Net;

namespace DalvaVo
{
    public class MainMenuScreen : MenuScreen
    {
        bool wasSignedOut = true;
        /// <summary>
        /// Which entry set the menu shows. Empty is only the starting value and has no entry list
        /// of its own, so the first real assignment always differs from it and triggers a rebuild.
        /// </summary>
        private enum MainMenuState
        {
            Empty,
            SignedOut,
            SignedInLocal,
            SignedInLive
        }

        MainMenuState state = MainMenuState.Empty;

        GameTime gameTime;

        /// <summary>
        /// Guide.IsTrialMode as it was at the last rebuild, so a change in trial status also forces
        /// the entries to be rebuilt.
        /// </summary>
        bool trialMode;
        /// <summary>
        /// When true, the next State assignment rebuilds the entries even if the state is
        /// unchanged. JoinInvitedGame sets it, and the setter clears it.
        /// </summary>
        bool updateState;

        MainMenuState State
        {
            get { return state; }
            set
            {
                // Rebuilds only when something changed, because Update assigns State every frame.
                // The cached values are updated before the list is rebuilt.
                if((state != value) || (trialMode != Guide.IsTrialMode) || updateState)
                {
                    updateState = false;
                    state = value;
                    trialMode = Guide.IsTrialMode;

                    // Rebuilding is skipped while the base menu has no entry list yet. The state
                    // and trial flag are still recorded, so a later assignment of the same value
                    // will not rebuild unless updateState is set.
                    if(MenuEntries != null)
                    {

                // Each list must match the index cases in OnSelectEntry for the same state. For
                // example, Exit is index 8 here for LIVE and index 7 for local. Empty has no case,
                // so the existing entries are left as they are.
                switch (state)
                {
                    case MainMenuState.SignedInLive:
                        MenuEntries.Clear();
                        MenuEntries.Add("Space Piranha Training");
                        MenuEntries.Add("XBOX LIVE Multiplayer");
                        MenuEntries.Add("Local Network Multiplayer");
                        MenuEntries.Add("Progress");
                        MenuEntries.Add("Options");
                        MenuEntries.Add("Credits");
                        MenuEntries.Add("Briefing");
                        MenuEntries.Add("Get More");
                        MenuEntries.Add("Exit");
                        break;

                    case MainMenuState.SignedInLocal:
                        MenuEntries.Clear();
                        MenuEntries.Add("Space Piranha Training");
                        MenuEntries.Add("Local Network Multiplayer");
                        MenuEntries.Add("Progress");
                        MenuEntries.Add("Options");
                        MenuEntries.Add("Credits");
                        MenuEntries.Add("Briefing");
                        MenuEntries.Add("Get More");
                        MenuEntries.Add("Exit");
                        break;

                    case MainMenuState.SignedOut:
                        MenuEntries.Clear();
                        MenuEntries.Add("Sign In");
                        MenuEntries.Add("Exit");
                        break;

                        }
                    }
                }
            }
        }

        Texture2D titleTexture;
        Texture2D normalTagLineTexture;
        Texture2D trialModeTagLineTexture;

        Texture2D cursorTexture;
        MouseState mouseState;
        float cursorAngle;

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
        
        {
            // The menu takes 1 second to transition on and half a second to transition off. Draw
            // scales its slide and fade by the transition position.
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {

			titleTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/MainMenuHeader01");
			normalTagLineTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/MainMenuTagline01");
			trialModeTagLineTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/TrialModeTagline01");

            // Ship and rank graphics are shared through WorldRules, so they are loaded only if the
            // first primary ship texture slot is still empty. This keeps them from reloading each
            // time the menu is recreated.
            if(WorldRules.primaryShipTextures[0] == null) WorldRules.loadShipAndRankGraphics(ScreenManager.Content);

			float screenWidth = ScreenManager.GraphicsDevice.Viewport.Width;
			float screenHeight = ScreenManager.GraphicsDevice.Viewport.Height;

            // The sprite batch renderer is stored on WorldRules so Draw can render the shared UI
            // particle effect with it. It needs the game's graphics device service before it can
            // draw.
            SpriteBatchRenderer renderer = new SpriteBatchRenderer();
            renderer.GraphicsDeviceService = DalvaVo.graphics;

			WorldRules.basicFXRenderer = renderer;

            // Loads achievement progress for whichever gamer occupies the controlling player's
            // slot. Gamer.SignedInGamers returns null for an index with no signed-in gamer.
            DalvaVo._achievementManager.LoadAchievementValues(Gamer.SignedInGamers[WorldRules.controllingPlayer]);

			WorldRules.LoadContent4UIVFX(ScreenManager.Content);

            base.LoadContent();
        }

        /// <summary>
        /// Updates the menu according to the sign-in state of the controlling player.
        /// </summary>
        public override void Update(
            GameTime gameTime, 
            bool otherScreenHasFocus,
            bool coveredByOtherScreen)
        {
            // The menu's vertical offset is reapplied every frame rather than once. This lifts the
            // entries 250 pixels, above the tagline drawn at 76% of the viewport height.
            menuYOffset = -250;

            // Runs only while the flag is set. ShowTheTrailer clears it, so the trailer screen,
            // the Start achievement event and the save happen once until something sets the flag
            // again.
            if (WorldRules.ShowTrailer)
            {
                DalvaVo._achievementManager.LoadAchievementValues(Gamer.SignedInGamers[WorldRules.controllingPlayer]);
                ShowTheTrailer();
                DalvaVo._achievementManager.RegisterEvent(AchievementType.Start);
                DalvaVo._achievementManager.SaveAchievementValues(Gamer.SignedInGamers[WorldRules.controllingPlayer]);
            }


			// The UI effect is advanced by elapsed seconds even when another screen covers the
			// menu, so effects triggered here keep animating.
			WorldRules.UIVFX.Update((float) gameTime.ElapsedGameTime.TotalSeconds);
            bool signedInToLive = false;
            bool signedInToLocal = false;

            // The state falls back to signed out before the checks below. If the screen is covered
            // by another screen, the assignments below are skipped and the menu is left showing
            // the signed-out entries.
            State = MainMenuState.SignedOut;

            if (!coveredByOtherScreen)
            {
                // Only the gamer at WorldRules.controllingPlayer decides the state. Other
                // signed-in gamers are ignored, and the LIVE or local flags below record whether
                // that player was found.
                if (Gamer.SignedInGamers.Count > 0)
                {
                    foreach (SignedInGamer sig in Gamer.SignedInGamers)
                    {
                        if (sig.PlayerIndex == WorldRules.controllingPlayer)
                        {
                            if (sig.IsSignedInToLive)
                            {
                                signedInToLive = true;
                                State = MainMenuState.SignedInLive;
                                // wasSignedOut means achievement values are loaded once per
                                // sign-in, not every frame. It is reset to true whenever the
                                // controlling player is missing from the signed-in list.
                                if (wasSignedOut)
                                {
                                    DalvaVo._achievementManager.LoadAchievementValues(Gamer.SignedInGamers[WorldRules.controllingPlayer]);
                                    wasSignedOut = false;
                                }
                            }
                            else
                            {
                                signedInToLocal = true;
                                State = MainMenuState.SignedInLocal;
                                if (wasSignedOut)
                                {
                                    DalvaVo._achievementManager.LoadAchievementValues(Gamer.SignedInGamers[WorldRules.controllingPlayer]);
                                    wasSignedOut = false;
                                }

                            }
                        }
                    }

                    // Other gamers are signed in but the controlling player is not. Resetting
                    // wasSignedOut makes the next sign-in reload achievement values.
                    if (!signedInToLive && !signedInToLocal)
                    {
                        State = MainMenuState.SignedOut;
                        wasSignedOut = true;
                    }
                }
                else
                {
                    State = MainMenuState.SignedOut;
                    wasSignedOut = true;
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            // Reads the backing field rather than the property, so the index is interpreted
            // against the entry set that is currently built.
            switch (state)
            {
                case MainMenuState.SignedInLive:

                    switch (entryIndex)
                    {
                        case 0:
                            PlayLocal();
                            break;
                        case 1:
                            LiveMultiPlayerMenuEntrySelected();
                            break;

                        case 2:
                            LocalMultiPlayerMenuEntrySelected();
                            break;

                        case 3:
                            HighScoresMenuEntrySelected();
                            break;


                        case 4:
                            OptionsMenuEntrySelected();
                            break;

                        case 5:
                            CreditsMenuEntrySelected();
                            break;

                        case 6:
                            BriefingMenuEntrySelected();
                            break;

						case 7:

                            GetMoreMenuEntrySelected();

                            break;

						// Exit goes through OnCancel, so choosing it opens the same confirmation
						// box as pressing back.
						case 8:
							OnCancel();
							break;
                    }
                    break;

                case MainMenuState.SignedInLocal:
                    switch (entryIndex)
                    {
						case 0:
							PlayLocal();
							break;

                        case 1:
                            LocalMultiPlayerMenuEntrySelected();
                            break;

                        case 2:
                            HighScoresMenuEntrySelected();
                            break;

                        case 3:
                            OptionsMenuEntrySelected();
                            break;

                        case 4:
                            CreditsMenuEntrySelected();
                            break;

                        case 5:
                            BriefingMenuEntrySelected();
                            break;

						case 6:

                            GetMoreMenuEntrySelected();

                            break;

						case 7:
							OnCancel();
							break;
                    }
                    break;

                case MainMenuState.SignedOut:
                    switch (entryIndex)
                    {
                        case 0:
                            // Showing the Guide while it is already open throws an exception in
                            // XNA, so the sign-in request is made only when it is hidden.
                            // ShowSignIn asks for one pane and does not restrict the choice to
                            // online profiles.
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

                default:
                    break;

            }
        }

        /// <summary>
        /// Prepares an online engagement with no bots and up to 10 players, then starts joining the
        /// pending invite for the controlling gamer only.
        /// </summary>
        public void JoinInvitedGame()
        {
            WorldRules.totalBotShips = 0;
            WorldRules.MaxPlayers = 10;
            WorldRules.currentEngagement = EngagementType.OnlineCombat;

            List<SignedInGamer> gamers = new List<SignedInGamer>();
            // Returns null when no gamer is signed in at that index. In that case the method
            // throws before starting any network call and before clearing the invite.
            SignedInGamer controllingGamer = Gamer.SignedInGamers[WorldRules.controllingPlayer];

            if (controllingGamer == null)
            {

                throw new GamerPrivilegeException();
            }

            gamers.Add(controllingGamer);


            try
            {
                // The join is asynchronous. The busy screen polls the returned result and raises
                // OperationCompleted, which hands the result to InvitedSessionJoined to finish the
                // join.
                IAsyncResult result = NetworkSession.BeginJoinInvited(gamers, null, null);

                NetworkBusyScreen networkBusyScreen =
                            new NetworkBusyScreen("Joining the invited session...", result);

                networkBusyScreen.OperationCompleted += InvitedSessionJoined;

                ScreenManager.AddScreen(networkBusyScreen);


            }
            catch
            {
                ScreenManager.AddScreen(new MessageBoxScreen("Failed joining the session."));
            }
            // The pending invite is cleared whether or not the join started, so it is not handled
            // twice. updateState forces the menu to rebuild on the next frame.
            ScreenManager.invited = null;
            updateState = true;

        }

        // Shortly after joining a session, update the menu

        void InvitedSessionJoined(object sender, OperationCompletedEventArgs e)
        {
            // Stays null if EndJoinInvited throws. The check below then skips the lobby, and the
            // player sees only the failure message box.
            NetworkSession session = null;

            try
            {
                session = NetworkSession.EndJoinInvited(e.AsyncResult);
            }
            catch (NetworkSessionJoinException joinerr)
            {
                MessageBoxScreen failed = new MessageBoxScreen("Failed joining the session (" + joinerr.JoinError + ").");
                failed.Accepted += FailedMessageBox;
                failed.Cancelled += FailedMessageBox;
                ScreenManager.AddScreen(failed);
                System.Console.WriteLine("Failed to join session:  " + joinerr.Message);
            }
            catch (Exception err)
            {
                MessageBoxScreen failed = new MessageBoxScreen("Failed joining the session (" + err.Message + ").");
                failed.Accepted += FailedMessageBox;
                failed.Cancelled += FailedMessageBox;
                ScreenManager.AddScreen(failed);
                System.Console.WriteLine("Failed to join session:  " + err.Message);
            }

           
            // Access the current session object 
            // Can test for null because EndJoin() may have bombed.
            if (session != null)
            {
                LobbyScreen lobbyScreen = new LobbyScreen(session);
                lobbyScreen.ScreenManager = ScreenManager;
                ScreenManager.AddScreen(lobbyScreen);

            }

        }

        /// <summary>
        /// Attached to both Accepted and Cancelled of the failure box. Dismissing it just returns
        /// to the menu with no further action.
        /// </summary>
        void FailedMessageBox(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Only Accepted is handled, so cancelling the confirmation closes the box and leaves the
        /// menu open.
        /// </summary>
        protected override void OnCancel()
        {

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Exit Cromo Dynamix?");
            confirmExitMessageBox.Accepted += ExitMessageBoxAccepted;
            ScreenManager.AddScreen(confirmExitMessageBox);
        }

		/// <summary>
		/// Sets up training against 5 bots with a limit of 2 players, then replaces this menu with
		/// the single-player menu.
		/// </summary>
		protected void PlayLocal()
		{
			WorldRules.totalBotShips = 5;
			ExitScreen();
			WorldRules.MaxPlayers = 2;
			WorldRules.currentEngagement = EngagementType.Training;

            ScreenManager.AddScreen(new SinglePlayMenuScreen());
		}

        void ExitMessageBoxAccepted(object sender, EventArgs e)
        {
            ScreenManager.Game.Exit();
        }


        void CreditsMenuEntrySelected()
        {
            ScreenManager.AddScreen(new CreditsScreen());
        }

        /// <summary>
        /// Event handler for when the High Scores menu entry is selected.
        /// </summary>
        void HighScoresMenuEntrySelected()
        {
            ScreenManager.AddScreen(new HighScoreScreen());
        }


        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        void OptionsMenuEntrySelected()
        {
            ScreenManager.AddScreen(new OptionsMenuScreen());
        }
        
        void BriefingMenuEntrySelected()
        {
            ScreenManager.AddScreen(new VideoMessageBox("Briefing", "DanielsVVLBR", false, false));

        }

        /// <summary>
        /// Clears the flag before showing the video, so Update does not queue the trailer again on
        /// the next frame.
        /// </summary>
        void ShowTheTrailer()
        {
            WorldRules.ShowTrailer = false;
            ScreenManager.AddScreen(new VideoMessageBox("Cromo Dynamix", "Trailer04", false, false));
        }

		void GetMoreMenuEntrySelected()
		{
            // In trial mode this shows the purchase video. Otherwise it opens the game codes menu
            // instead.
            if (Guide.IsTrialMode)
                ScreenManager.AddScreen(new PurchaseScreenVideoMessageBox("Support Indie Game Development", "PurchaseTrailer03", false, false));
            else
            {
                ScreenManager.AddScreen(new GameCodesMenuScreen());
            }

		}


        /// <summary>
        /// Event handler for when the local network multiplayer menu entry is selected.
        /// </summary>
        void LocalMultiPlayerMenuEntrySelected()
        {
            WorldRules.totalBotShips = 0;
            WorldRules.currentEngagement = EngagementType.LocalCombat;
            ExitScreen();
            WorldRules.MaxPlayers = 10;
            ScreenManager.AddScreen(new LocalNetworkPlayMenuScreen());
        }

        /// <summary>
        /// Event handler for when the live multiplayer menu entry is selected.
        /// </summary>
        void LiveMultiPlayerMenuEntrySelected()
        {
			// In trial mode the selection only fires the UI effect at pixel (640, 580) and the
			// menu stays put. Full mode sets up online combat with no bots and up to 10 players.
			if (Guide.IsTrialMode)
                WorldRules.UIVFX.Trigger(new Vector2(640, 580));
			else
            { 
                WorldRules.currentEngagement = EngagementType.OnlineCombat;
                WorldRules.totalBotShips = 0;
                ExitScreen();
                WorldRules.MaxPlayers = 10;
                ScreenManager.AddScreen(new LiveNetworkPlayMenuScreen());
            
            }

        }

        /// <summary>
        /// Draws the main menu screen.
        /// </summary>
		public override void Draw(GameTime gameTime)
		{
			Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
			Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
			Vector2 titlePosition = new Vector2(viewportSize.X / 2, viewportSize.Y * .12f);

			// Squaring the transition position eases the motion. A position of 0.5 gives 0.25, so
			// the header moves 64 pixels up and the tagline 64 pixels down.
			float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // titlePosition slides twice as far while transitioning off (512) as while
            // transitioning on (256), for the same position.
            if (ScreenState == ScreenState.TransitionOn)
                titlePosition.Y += transitionOffset * 256;
            else
                titlePosition.Y += transitionOffset * 512;

#region Graphics

			// The header is centred horizontally at 4.5% of the viewport height. On a 1280x720
			// viewport that is y = 32.4, and at a full transition (offset 1) it moves to y =
			// -223.6, off screen.
			Vector2 headerPosition = new Vector2((viewportSize.X - titleTexture.Width) / 2, viewportSize.Y * .045f);

			float tmpTagLineWidth = 0;

			if (Guide.IsTrialMode)
				tmpTagLineWidth = trialModeTagLineTexture.Width;
			else
				tmpTagLineWidth = normalTagLineTexture.Width;

			// The tagline is centred using the width of whichever tagline texture the current
			// trial status selects, and placed at 76% of the viewport height.
			Vector2 tagLinePosition = new Vector2((viewportSize.X - tmpTagLineWidth) / 2, viewportSize.Y * .76f);

			headerPosition.Y -= transitionOffset * 256;
			tagLinePosition.Y += transitionOffset * 256;


			// TransitionAlpha is divided by 255 to give a 0 to 1 fade factor. Multiplying white by
			// it scales every channel, so the header and tagline fade uniformly.
			float alpha = TransitionAlpha / 255f;

			Color color = Color.White;

			Color UIColor = color * alpha;

			// The UI effect is rendered between Begin and End, so it is drawn over the header and
			// tagline in the same frame. The base menu entries are drawn afterwards.
			ScreenManager.SpriteBatch.Begin();
			ScreenManager.SpriteBatch.Draw(titleTexture, headerPosition, UIColor);

			if (Guide.IsTrialMode)
				ScreenManager.SpriteBatch.Draw(trialModeTagLineTexture, tagLinePosition, UIColor);
			else
				ScreenManager.SpriteBatch.Draw(normalTagLineTexture, tagLinePosition, UIColor);

            // This can be drawn no matter what the state of the game
            WorldRules.basicFXRenderer.RenderEffect(WorldRules.UIVFX);

			ScreenManager.SpriteBatch.End();
#endregion

			base.Draw(gameTime);
		}


    }
}
