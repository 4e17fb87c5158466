using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace DalvaVo
{
	/// <summary>
	/// Menu for hosting or joining local network sessions.
	/// </summary>
	public class LocalNetworkPlayMenuScreen : MenuScreen
	{
		#region States

		// By holding a local snapshot of relevant state, we can compare both for what
		// has changed that we might need to react to, and also for whether the state
		// has transitioned at all. We need a few different pieces of information:
		private enum NetworkPlayMenuState
		{
			// Empty:  Right when the screen is entered
			Empty,
			// Signed out:  No one is signed in
			SignedOut,
			// Signed in locally:  There's a signed in Gamer, but they are not connected to
			//  Xbox LIVE
			SignedInLocal,
			// Signed in Xbox LIVE:  The Gamer we're using is connected to Xbox LIVE
			SignedInLive,
		}

		#endregion

		#region Set-up
		Texture2D titleTexture;
		Texture2D tagLineTexture;

		/// <summary>
		/// Last seen Guide.IsTrialMode; a change forces the menu to rebuild even when the sign-in
		/// state is the same.
		/// </summary>
		bool trialMode;
		/// <summary>
		/// Set to true to force the next State assignment to rebuild the menu even if nothing else
		/// changed.
		/// </summary>
		bool updateState;

		NetworkPlayMenuState State
		{
			get { return state; }
			set
			{
				// The menu is rebuilt only when the state changes, the trial flag flips, or
				// updateState forces it; Update assigns State every frame, so an unconditional
				// rebuild would clear the entries each frame.
				if ((state != value) || (trialMode != Guide.IsTrialMode) || updateState)
				{
					// Clear the force flag first so one JoinInvitedGame request causes exactly one
					// rebuild.
					updateState = false;
					state = value;
					trialMode = Guide.IsTrialMode;
					// State can be assigned before the base class has created MenuEntries; the
					// state is still recorded and the entries are built on a later forced or
					// changed assignment.
					if (MenuEntries != null)
					{
						switch (state)
						{
							// Entry order here must match the index switch in OnSelectEntry: 0
							// host, 1 join, 2 exit.
							case NetworkPlayMenuState.SignedInLive:
								MenuEntries.Clear();
								MenuEntries.Add("Host System Link Session");
								MenuEntries.Add("Join System Link Session");
								MenuEntries.Add("Exit");
								break;
							case NetworkPlayMenuState.SignedInLocal:
								MenuEntries.Clear();
								MenuEntries.Add("Host System Link Session");
								MenuEntries.Add("Join System Link Session");
								MenuEntries.Add("Exit");
								break;
							// Signed-out order must match OnSelectEntry: 0 sign in, 1 exit. Empty
							// has no case, so entries stay as they were.
							case NetworkPlayMenuState.SignedOut:
								MenuEntries.Clear();
								MenuEntries.Add("Sign In");
								MenuEntries.Add("Exit");
								break;
						}
					}
				}
			}
		}
		Gamer activeGamer = null;
		/// <summary>
		/// Starts as Empty so the first State assignment in Update always differs and builds the
		/// menu.
		/// </summary>
		NetworkPlayMenuState state = NetworkPlayMenuState.Empty;

		/// <summary>
		/// Constructor.
		/// </summary>
		public LocalNetworkPlayMenuScreen()
		{
			// Using a Fade transition
			TransitionOnTime = TimeSpan.FromSeconds(1);
			TransitionOffTime = TimeSpan.FromSeconds(0);
			trialMode = Guide.IsTrialMode;
			updateState = false;
		}

		/// <summary>
		/// Load graphics content for the screen.
		/// </summary>
		public override void LoadContent() {
			titleTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/MultiplayerHeader01");
			tagLineTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/SystemLinkTagline01");
			base.LoadContent();
		}

		/// <summary>
		/// Updates the menu according to the sign-in state of the controlling player.
		/// </summary>
		public override void Update(GameTime gameTime,
									 bool otherScreenHasFocus,
									 bool coveredByOtherScreen) {
			// Reapplied every frame, so the menu offset stays at -200 whatever else sets it.
			menuYOffset = -200;
			

			bool signedInLive = false;
			bool signedInOffline = false;

			// Only the gamer at WorldRules.controllingPlayer decides the state; other signed-in
			// gamers are ignored, and if the controller is absent the menu shows sign-in.
			if (SignedInGamer.SignedInGamers.Count > 0)
			{
				foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
				{
					if (gamer.PlayerIndex == WorldRules.controllingPlayer)
					{
						// activeGamer keeps the last matching gamer and is not cleared when that
						// gamer signs out.
						activeGamer = gamer;
						if (gamer.IsSignedInToLive)
						{
							signedInLive = true;
							State = NetworkPlayMenuState.SignedInLive;
						}
						else
						{
							signedInOffline = true;
							State = NetworkPlayMenuState.SignedInLocal;
						}
					}
				}
				// Reached when gamers are signed in but none is the controlling player.
				if (!signedInLive && !signedInOffline)
					State = NetworkPlayMenuState.SignedOut;
			}
			else
			{
				State = NetworkPlayMenuState.SignedOut;
			}

			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		/// <summary>
		/// Event handler for when a menu entry is selected.
		/// </summary>
		protected override void OnSelectEntry(int entryIndex)
		{
			// Uses the field, not the property, so the index is read against the state the menu
			// was last built for.
			switch (state)
			{
				case NetworkPlayMenuState.SignedInLive:
					switch (entryIndex)
					{
						case 0: // host game
							CreateSession(NetworkSessionType.SystemLink);
							break;
						case 1: // find game
							FindSession(NetworkSessionType.SystemLink);
							break;
						case 2: // exit
							OnCancel();
							break;
						default:
							break;
					}
					break;
				case NetworkPlayMenuState.SignedInLocal:
					switch (entryIndex)
					{
						case 0: // host game
							CreateSession(NetworkSessionType.SystemLink);
							break;
						case 1: // find game
							FindSession(NetworkSessionType.SystemLink);
							break;
						case 2: // exit
							OnCancel();
							break;
						default:
							break;
					}
					break;
				case NetworkPlayMenuState.SignedOut:
					switch (entryIndex)
					{
						case 0:
							// ShowSignIn throws if the Guide is already open, so the request is
							// skipped while it is visible.
							if (!Guide.IsVisible)
							{
								Guide.ShowSignIn(1, false);
							}
							break;
						case 1: // exit
							OnCancel();
							break;
						default:
							break;
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Shows the marketplace offer.
		/// </summary>
		void ShowOffer()
		{
			// Throws if no gamer is signed in, since index 0 is read without a count check.
			Guide.ShowMarketplace(SignedInGamer.SignedInGamers[0].PlayerIndex);
		}

		public void JoinInvitedGame()
		{
			// Join the game
			List<SignedInGamer> localGamers = new List<SignedInGamer>();
			// Indexing by PlayerIndex returns null when that player is not signed in, which is
			// turned into GamerPrivilegeException here and is thrown before the try, so the caller
			// sees it.
			SignedInGamer signedInGamer = Gamer.SignedInGamers[WorldRules.controllingPlayer];

			if (signedInGamer == null)
				// The controlling player is not signed in.
				throw new GamerPrivilegeException();

			localGamers.Add(signedInGamer);

			try
			{
				IAsyncResult result = NetworkSession.BeginJoinInvited(
					localGamers,
					null,
					null);

				NetworkBusyScreen busyScreen = new NetworkBusyScreen(
					"Joining the session...",
					result);

				// Subscribe before adding the screen so the completion event cannot be raised with
				// no handler attached.
				busyScreen.OperationCompleted += InvitedSessionJoined;

				ScreenManager.AddScreen(busyScreen);
			}
			catch
			{
				ScreenManager.AddScreen(new MessageBoxScreen("Failed joining the session."));
			}
			finally
			{
				// Runs whether or not the join started, so a pending invitation is consumed once
				// and the menu is forced to rebuild on the next Update.
				ScreenManager.invited = null;
				updateState = true;
			}
		}

		protected override void OnCancel()
		{
			// Exit before adding the main menu so this screen is already marked as leaving when
			// the new one arrives.
			ExitScreen();
			ScreenManager.AddScreen(new MainMenuScreen());
		}

		public override void UpdatePresence()
		{
			foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
			{
				if (gamer.IsSignedInToLive)
				{
					gamer.Presence.PresenceMode = GamerPresenceMode.AtTheMainMenu;
				}
			}
		}

		/// <summary>
		/// Starts a search for game sessions to join.
		/// </summary>
		void QuickMatchSession()
		{
			// Search for games - we have to collect the local SignedInGamer's that we 
			// want to play with into one List object.
			List<SignedInGamer> localGamers = new List<SignedInGamer>();
			SignedInGamer signedInGamer = Gamer.SignedInGamers[WorldRules.controllingPlayer];

			if (signedInGamer == null)
				// The controlling player is not signed in.
				throw new GamerPrivilegeException();

			localGamers.Add(signedInGamer);

			try
			{
				IAsyncResult result = NetworkSession.BeginFind(
					NetworkSessionType.PlayerMatch,
					localGamers,
					null,
					null,
					null);

				NetworkBusyScreen busyScreen = new NetworkBusyScreen(
					"Searching for a session...",
					result);

				busyScreen.OperationCompleted += QuickMatchSearchCompleted;

				ScreenManager.AddScreen(busyScreen);
			}
			catch (NetworkException ne)
			{
				// there was a problem searching for the session
				MessageBoxScreen failedMessageBox = new MessageBoxScreen(
						"Failed searching for the session.");

				failedMessageBox.Accepted +=
					new EventHandler<EventArgs>(FailedMessageBox);
				failedMessageBox.Cancelled +=
					new EventHandler<EventArgs>(FailedMessageBox);

				ScreenManager.AddScreen(failedMessageBox);

				System.Console.WriteLine("Failed to search for session:  " + ne.Message);
			}
			catch (GamerPrivilegeException ge)
			{
				// there was a problem searching for the session
				MessageBoxScreen failedMessageBox = new MessageBoxScreen(
						"You do not have permission to search for a session.");

				failedMessageBox.Accepted +=
					new EventHandler<EventArgs>(FailedMessageBox);
				failedMessageBox.Cancelled +=
					new EventHandler<EventArgs>(FailedMessageBox);

				ScreenManager.AddScreen(failedMessageBox);

				System.Console.WriteLine("Insufficient privilege to search for session:  " +
							ge.Message);
			}
		}

		void CreateSession(NetworkSessionType sessionType)
		{
			List<SignedInGamer> localGamers = new List<SignedInGamer>();
			SignedInGamer signedInGamer = Gamer.SignedInGamers[WorldRules.controllingPlayer];

			if (signedInGamer == null)
				// The controlling player is not signed in.
				throw new GamerPrivilegeException();

			localGamers.Add(signedInGamer);

			try
			{
				// Capacity is World.MaximumPlayers with 0 private slots, so every slot is public.
				IAsyncResult result = NetworkSession.BeginCreate(
					sessionType,
					localGamers,
					World.MaximumPlayers, 0,
					null,
					null,
					null);

				NetworkBusyScreen busyScreen = new NetworkBusyScreen(
					"Creating a session...",
					result);

				busyScreen.OperationCompleted += SessionCreated;

				ScreenManager.AddScreen(busyScreen);
			}
			catch (NetworkException ne)
			{
				// there was a problem creating the session
				MessageBoxScreen failedMessageBox = new MessageBoxScreen(
						"Failed creating the session.");

				failedMessageBox.Accepted +=
					new EventHandler<EventArgs>(FailedMessageBox);
				failedMessageBox.Cancelled +=
					new EventHandler<EventArgs>(FailedMessageBox);

				ScreenManager.AddScreen(failedMessageBox);

				System.Console.WriteLine("Failed to create session:  " + ne.Message);
			}
			catch (GamerPrivilegeException ge)
			{
				// there was a problem creating the session
				MessageBoxScreen failedMessageBox = new MessageBoxScreen(
						"You do not have permission to create a session.");

				failedMessageBox.Accepted +=
					new EventHandler<EventArgs>(FailedMessageBox);
				failedMessageBox.Cancelled +=
					new EventHandler<EventArgs>(FailedMessageBox);

				ScreenManager.AddScreen(failedMessageBox);

				System.Console.WriteLine("Insufficient privilege to create session:  " + ge.Message);
			}
		} // CreateSession

		void FindSession(NetworkSessionType sessionType)
		{
			// Search for games - we have to collect the local SignedInGamer's that we 
			// want to play with into one List object.
			SearchResultsScreen searchScreen = new SearchResultsScreen(sessionType);
			searchScreen.ScreenManager = this.ScreenManager;
			ScreenManager.AddScreen(searchScreen);

			List<SignedInGamer> localGamers = new List<SignedInGamer>();
			SignedInGamer signedInGamer = Gamer.SignedInGamers[WorldRules.controllingPlayer];

			// This throw comes after the results screen is already added, so on failure that
			// screen stays open with no search feeding it.
			if (signedInGamer == null)
				// The controlling player is not signed in.
				throw new GamerPrivilegeException();

			localGamers.Add(signedInGamer);

			try
			{
				IAsyncResult result = NetworkSession.BeginFind(
					sessionType,
					localGamers,
					null,
					null,
					null);

				NetworkBusyScreen busyScreen = new NetworkBusyScreen(
					"Searching for a session...",
					result);

				busyScreen.OperationCompleted += searchScreen.SessionsFound;

				ScreenManager.AddScreen(busyScreen);
			}
			catch (NetworkException ne)
			{
				// there was a problem searching for the session
				MessageBoxScreen failedMessageBox = new MessageBoxScreen(
						"Failed searching for the session.");

				failedMessageBox.Accepted +=
					new EventHandler<EventArgs>(FailedMessageBox);
				failedMessageBox.Cancelled +=
					new EventHandler<EventArgs>(FailedMessageBox);

				ScreenManager.AddScreen(failedMessageBox);

				System.Console.WriteLine("Failed to search for session:  " + ne.Message);
			}
			catch (GamerPrivilegeException ge)
			{
				// there was a problem searching for the session
				MessageBoxScreen failedMessageBox = new MessageBoxScreen(
						"You do not have permission to search for a session.");

				failedMessageBox.Accepted +=
					new EventHandler<EventArgs>(FailedMessageBox);
				failedMessageBox.Cancelled +=
					new EventHandler<EventArgs>(FailedMessageBox);

				ScreenManager.AddScreen(failedMessageBox);

				System.Console.WriteLine("Insufficient privilege to search for session:  " + ge.Message);
			}
		} // FindSession

		/// <summary>
		/// Handles the end of the Find Session operation.
		/// </summary>
		void QuickMatchSearchCompleted(object sender, OperationCompletedEventArgs e)
		{
			try
			{
				AvailableNetworkSessionCollection availableSessions = NetworkSession.EndFind(e.AsyncResult);

				// EndFind may give an empty collection; either case shows "No matches were found"
				// instead of joining.
				if ((availableSessions != null) && (availableSessions.Count > 0))
				{
					// Join the first session we see
					try
					{
						// Quick match joins the first listed session with no further choice.
						IAsyncResult result = NetworkSession.BeginJoin(
							availableSessions[0],
							null,
							null);

						NetworkBusyScreen busyScreen = new NetworkBusyScreen(
							"Joining the session...",
							result);

						busyScreen.OperationCompleted += QuickMatchSessionJoined;

						ScreenManager.AddScreen(busyScreen);
					}
					catch (NetworkException ne)
					{
						// there was a problem joining the session
						MessageBoxScreen failedMessageBox = new MessageBoxScreen(
								"Failed joining the session.");

						failedMessageBox.Accepted +=
							new EventHandler<EventArgs>(FailedMessageBox);
						failedMessageBox.Cancelled +=
							new EventHandler<EventArgs>(FailedMessageBox);

						ScreenManager.AddScreen(failedMessageBox);

						System.Console.WriteLine("Failed to join session:  " + ne.Message);
					}
					catch (GamerPrivilegeException ge)
					{
						// there was a problem joining the session
						MessageBoxScreen failedMessageBox = new MessageBoxScreen(
								"You do not have permission to join a session.");

						failedMessageBox.Accepted +=
							new EventHandler<EventArgs>(FailedMessageBox);
						failedMessageBox.Cancelled +=
							new EventHandler<EventArgs>(FailedMessageBox);

						ScreenManager.AddScreen(failedMessageBox);

						System.Console.WriteLine("Insufficient privilege to join session:  " + ge.Message);
					}
				}
				else
				{
					// no session was found
					MessageBoxScreen failedMessageBox = new MessageBoxScreen(
							"No matches were found.");

					failedMessageBox.Accepted +=
						new EventHandler<EventArgs>(FailedMessageBox);
					failedMessageBox.Cancelled +=
						new EventHandler<EventArgs>(FailedMessageBox);

					ScreenManager.AddScreen(failedMessageBox);
				}

			}
			catch (Exception ge) when (ge is GamerPrivilegeException || ge is NetworkException)
			{
				// there was a problem searching for the session
				MessageBoxScreen failedMessageBox = new MessageBoxScreen(
						ge.Message);

				failedMessageBox.Accepted +=
					new EventHandler<EventArgs>(FailedMessageBox);
				failedMessageBox.Cancelled +=
					new EventHandler<EventArgs>(FailedMessageBox);

				ScreenManager.AddScreen(failedMessageBox);
			}
		}

		/// <summary>
		/// Handles the end of the Create Session operation.
		/// </summary>
		void SessionCreated(object sender, OperationCompletedEventArgs e)
		{
			NetworkSession networkSession = null;

			try
			{
				networkSession = NetworkSession.EndCreate(e.AsyncResult);
			}
			catch (NetworkException ne)
			{
				// there was a problem creating the session
				MessageBoxScreen failedMessageBox = new MessageBoxScreen(
						"Failed creating the session.");

				failedMessageBox.Accepted +=
					new EventHandler<EventArgs>(FailedMessageBox);
				failedMessageBox.Cancelled +=
					new EventHandler<EventArgs>(FailedMessageBox);

				ScreenManager.AddScreen(failedMessageBox);

				System.Console.WriteLine("Failed to create session:  " + ne.Message);
			}
			catch (GamerPrivilegeException ge)
			{
				// there was a problem creating the session
				MessageBoxScreen failedMessageBox = new MessageBoxScreen(
						"You do not have permission to create a session. " + ge.Message);

				failedMessageBox.Accepted +=
					new EventHandler<EventArgs>(FailedMessageBox);
				failedMessageBox.Cancelled +=
					new EventHandler<EventArgs>(FailedMessageBox);

				ScreenManager.AddScreen(failedMessageBox);

				System.Console.WriteLine("Insufficient privilege to create session:  " + ge.Message);
			}

			// networkSession stays null when EndCreate threw, so the lobby opens only on success.
			if (networkSession != null)
			{
				// Host migration is allowed and late joining is blocked, so players can only enter
				// while the lobby is open.
				networkSession.AllowHostMigration = true;
				networkSession.AllowJoinInProgress = false;
				LoadLobbyScreen(networkSession);
			}
		}

		/// <summary>
		/// Handles the end of the Join Session operation.
		/// </summary>
		void QuickMatchSessionJoined(object sender, OperationCompletedEventArgs e)
		{
			NetworkSession networkSession = null;

			try
			{
				networkSession = NetworkSession.EndJoin(e.AsyncResult);
			}
			catch (NetworkException ne)
			{
				// there was a problem joining the session
				MessageBoxScreen failedMessageBox = new MessageBoxScreen(
						"Failed joining the session.");

				failedMessageBox.Accepted +=
					new EventHandler<EventArgs>(FailedMessageBox);
				failedMessageBox.Cancelled +=
					new EventHandler<EventArgs>(FailedMessageBox);

				ScreenManager.AddScreen(failedMessageBox);

				System.Console.WriteLine("Failed to join session:  " + ne.Message);
			}
			catch (GamerPrivilegeException ge)
			{
				// there was a problem joining the session
				MessageBoxScreen failedMessageBox = new MessageBoxScreen(
						"You do not have permission to join a session.");

				failedMessageBox.Accepted +=
					new EventHandler<EventArgs>(FailedMessageBox);
				failedMessageBox.Cancelled +=
					new EventHandler<EventArgs>(FailedMessageBox);

				ScreenManager.AddScreen(failedMessageBox);

				System.Console.WriteLine("Insufficient privilege to join session:  " + ge.Message);
			}

			if (networkSession != null)
			{
				LoadLobbyScreen(networkSession);
			}
		} // SessionJoined

		void LoadLobbyScreen(NetworkSession networkSession)
		{
			// go to the lobby screen
			if (networkSession != null)
			{
				LobbyScreen lobbyScreen = new LobbyScreen(networkSession);
				lobbyScreen.ScreenManager = this.ScreenManager;
				ScreenManager.AddScreen(lobbyScreen);
			}
		} // Load Lobby screen

		/// <summary>
		/// Handles the end of the Join Session operation.
		/// </summary>
		void InvitedSessionJoined(object sender, OperationCompletedEventArgs e)
		{
			NetworkSession networkSession = null;

			try
			{
				networkSession = NetworkSession.EndJoinInvited(e.AsyncResult);
			}
			catch (NetworkSessionJoinException ne)
			{
				// there was a problem joining the session
				MessageBoxScreen failedMessageBox = new MessageBoxScreen(
						"Failed joining the session (" + ne.JoinError.ToString() + ").");

				failedMessageBox.Accepted +=
					new EventHandler<EventArgs>(FailedMessageBox);
				failedMessageBox.Cancelled +=
					new EventHandler<EventArgs>(FailedMessageBox);

				ScreenManager.AddScreen(failedMessageBox);

				System.Console.WriteLine("Failed to join session:  " + ne.Message);
			}
			catch (Exception ex)
			{
				// there was a problem joining the session
				MessageBoxScreen failedMessageBox = new MessageBoxScreen(
						"Failed joining the session (" + ex.Message + ").");

				failedMessageBox.Accepted +=
					new EventHandler<EventArgs>(FailedMessageBox);
				failedMessageBox.Cancelled +=
					new EventHandler<EventArgs>(FailedMessageBox);

				ScreenManager.AddScreen(failedMessageBox);

				System.Console.WriteLine("Failed to join session:  " + ex.Message);
			}

			if (networkSession != null)
			{
				// go to the lobby screen
				LobbyScreen lobbyScreen = new LobbyScreen(networkSession);
				lobbyScreen.ScreenManager = ScreenManager;
				ScreenManager.AddScreen(lobbyScreen);
			}
		} // SessionJoined

		/// <summary>
		/// Accepted and Cancelled both need a handler; this one only dismisses the box.
		/// </summary>
		void FailedMessageBox(object sender, EventArgs e) { }

		#endregion

		#region Draw


		/// <summary>
		/// Draws the header, tagline and menu.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
			Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
			Vector2 titleTextPosition = new Vector2(viewportSize.X / 2, viewportSize.Y * 0.12f);
			// TransitionPosition runs from 1 (hidden) to 0 (shown), so squaring eases the slide:
			// at 0.5 the offset is 0.25, giving 64 pixels on a 256 scale.
			float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

			// The title text slides 256 pixels when entering and 512 when leaving; the off
			// transition time is 0, so the leaving slide is not seen.
			if (ScreenState == ScreenState.TransitionOn)
				titleTextPosition.Y += transitionOffset * 256;
			else
				titleTextPosition.Y += transitionOffset * 512;

			// Texture Position
			Vector2 titleTexturePosition = new Vector2((viewportSize.X - titleTexture.Width) / 2, viewportSize.Y * 0.045f);
			// The header slides in from above while the tagline below rises from under the screen.
			titleTexturePosition.Y -= transitionOffset * 256;
			Vector2 tagLineTexturePosition = new Vector2((viewportSize.X - tagLineTexture.Width) / 2, viewportSize.Y * 0.76f);
			tagLineTexturePosition.Y += transitionOffset * 256;

			// Get the Transition Alpha
			float transitionAlpha = TransitionAlpha / 255f;

			Color titleTextureColor = Color.White;

			// Apply Transition Alpha to the Color
			Color color = titleTextureColor * transitionAlpha;
			// Draw all of the Textures with the color applied
			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
			spriteBatch.Begin();
			spriteBatch.Draw(titleTexture, titleTexturePosition, color);
			spriteBatch.Draw(tagLineTexture, tagLineTexturePosition, color);
			spriteBatch.End();

			// draw the native menu stuff
			base.Draw(gameTime);
		} // Draw
		#endregion
	}
}
