/*
 * Runs a lobby on top of a network session. A preview World for the chosen arena is loaded a step
 * at a time, the local player picks a mission, ship and colour, and the host picks the arena, with
 * each choice sent to the session as packets. Update drives the session, rebuilds the world after
 * a win, tears everything down when the world reports an exit, and works out whether the chosen
 * theme and ship are available. It also writes a status line into the single menu entry and hands
 * the session and world to a GameplayScreen once the session is Playing. Session events are
 * attached in LoadContent and removed in ExitScreen, so LoadContent must run before any of those
 * events can reach this screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace DalvaVo
{
    /// <summary>
    /// The multiplayer lobby screen keeps track of the list of players and allows them to set
    /// up their profiles etc.
    /// </summary>
    public class SPLobbyScreen : MenuScreen, IDisposable
    {
        #region Variables

        // Instance of PacketWriter reused to avoid garbage collection
        private PacketWriter packetWriter = new PacketWriter();

        /// <summary>
        /// Button hint text; its lines are separated by embedded newline characters.
        /// </summary>
        private const string instructions =
            "Press X when ready to go, \n" +
            "LB--  (Change Color)  ++RB , \n" +
            "LT--  (Change  Ship)  ++RT";

        /// <summary>
        /// Draw reads titleTexture and tagLineTexture widths to centre the title and to place the
        /// tagline, so Draw depends on LoadContent having run first.
        /// </summary>
        private Texture2D titleTexture;
        private Texture2D hostTagLineTexture;
        private Texture2D tagLineTexture;

        //profile picture to display for each player.
        private static Texture2D[] profilePicture = new Texture2D[World.MaximumPlayers];
        /// <summary>
        /// Filled by index from endGetProfile, in the same order as AllGamers; getProfiles replaces
        /// this array with one sized to the current gamer count.
        /// </summary>
        private static GamerProfile[] profiles = new GamerProfile[World.MaximumPlayers];

        /// <summary>
        /// Preview world for the current playfield. It is created in LoadContent, replaced after a
        /// win, and set to null whenever it is disposed. When play starts it is passed on to the
        /// GameplayScreen.
        /// </summary>
        private World world;

        //Managing arenas in trial mode
        public static readonly bool[] arenaAvailableInTrialGame = { true, true, false, false, false, false };
        public static readonly bool[] shipAvailableInTrialGame = { true, true, false, false, false, false, false, false, false, false };

        //level names for loop world
        public static readonly string[] playFields =
        {
            "DeathLoop",
            "SpacePort",
            "RetroHero",
            "QuantumComp",
            "PrisonYard",
            "Dustbowl"
        };
        /// <summary>
        /// Parallel to playFields: the entry at the same index is played as a sound when the host
        /// switches to that arena.
        /// </summary>
        public static readonly string[] playFieldAudio =
        {
            "ARENALoop",
            "ARENASpacePort",
            "ARENARetro",
            "ARENAQuantumComp",
            "ARENAPrisonYard",
            "ARENADustBowl"
        };
        /// <summary>
        /// Parallel to playFields; Draw shows the entry for WorldRules.currentPlayField as the
        /// arena name.
        /// </summary>
        public static readonly string[] playFieldNames =
        {
            "Death Loop",
            "Space Port",
            "Retro Hero",
            "Quantum Comp",
            "Prison Yard",
            "Dustbowl"
        };
        /// <summary>
        /// Both flags are recomputed in Update only while no other screen has focus and the session
        /// exists. They gate the ready toggle in HandleInput, choose the status text, and decide
        /// where Draw dims icons and adds red X marks.
        /// </summary>
        private bool currentThemeAvailable;
        private bool currentShipAvailable;

        /// <summary>
        /// Set to null on every disposal path, so most members check it before use.
        /// </summary>
        private NetworkSession networkSession;

        // Event handlers which can filter out notifications targeted at
        // other mlutiplayer sessions that are running alongside this one.
        private EventHandler<NetworkSessionEndedEventArgs> sessionEndedHandler;
        private EventHandler<GameStartedEventArgs> gameStartedHandler;
        private EventHandler<GamerJoinedEventArgs> gamerJoinedHandler;

        #endregion

        #region Initialization

        //
        // The network session is passed to this constructor.
        //
        public SPLobbyScreen(NetworkSession networkSession)
        {
            // A null session is rejected immediately, because every later stage of the screen
            // needs it.
            if (networkSession == null)
            {
                throw new ArgumentNullException("networkSession");
            }

            this.networkSession = networkSession;

            // Add a single empty entry. This will be filled in by the Update method
            // depending on the state of the session and the current selection.
            MenuEntries.Add("");

            // Fades in over a tenth of a second and leaves with no transition-off time.
            TransitionOnTime = TimeSpan.FromSeconds(.1);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);

            // hook up session event handlers
            gamerJoinedHandler = new EventHandler<GamerJoinedEventArgs>(networkSession_GamerJoined);
            gameStartedHandler = new EventHandler<GameStartedEventArgs>(networkSession_GameStarted);
            sessionEndedHandler = new EventHandler<NetworkSessionEndedEventArgs>(networkSession_SessionEnded);
            // Starting maximum is the next Missions achievement value minus one. Update overwrites
            // it every frame with the count of unlocked missions.
            WorldRules.maxMissionIndex = DalvaVo._achievementManager.GetNextAchievementValue(AchievementType.Missions) - 1;
            // The lobby opens on the highest mission allowed.
            WorldRules.currentMissionIndex = WorldRules.maxMissionIndex;
        }

        /// <summary>
        /// Loads the graphics content for this screen and creates the preview world.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            // Screen title and tagline textures; the title is drawn in Draw.
            titleTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Screens/SPLobbyScreen");
            hostTagLineTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/LobbyTaglineHost01");
            tagLineTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/LobbyTagline01");

            // Builds the preview world for playFields[WorldRules.currentPlayField], so
            // currentPlayField must already be between 0 and 5.
            world = new World(ScreenManager.GraphicsDevice, ScreenManager.Content, networkSession, playFields[WorldRules.currentPlayField]);

            // Subscribing here rather than in the constructor ties event delivery to a loaded
            // screen; ExitScreen removes the same three handlers.
            networkSession.GamerJoined += gamerJoinedHandler;
            networkSession.GameStarted += gameStartedHandler;
            networkSession.SessionEnded += sessionEndedHandler;
        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the lobby screen, the network session and the preview world.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The mission limit is re-read from the unlocked count on every frame.
            WorldRules.maxMissionIndex = DalvaVo._achievementManager.CountUnlockedItems(AchievementType.Missions);
            // Clamps the selection so that the missionList lookup below stays in range. For
            // example, with a limit of 2 and a current index of 4, the index drops to 2.
            if (WorldRules.currentMissionIndex > WorldRules.maxMissionIndex) WorldRules.currentMissionIndex = WorldRules.maxMissionIndex;
            // Gameplay graphics load in steps. A step runs only while loadProgress is below 100,
            // only after the frame counter passes 100, and then only on every tenth frame (110,
            // 120, 130 and so on). Each call resumes from world.loadProgress.
            if ((world != null) && (world.loadProgress < 100) && ((WorldRules.LobbyScreeenFrameCounter > 100) && (WorldRules.LobbyScreeenFrameCounter%10 == 0)))
            {
                world.loadGameplayGraphics(ScreenManager.Content, world.loadProgress);
            }
            // The current mission is refreshed every frame from the clamped index. Draw reads it
            // to show mission details.
            WorldRules.currentMission = WorldRules.missionList[WorldRules.currentMissionIndex];
            // This counter is shared with HandleInput, which uses it to rebroadcast the playfield
            // on every tenth frame.
            WorldRules.LobbyScreeenFrameCounter++;
            // Menu layout and highlight colour are reapplied on each Update.
            menuYOffset = 95;
            menuSelectedColor = Color.Orange;
            // Network code

            if (networkSession != null)
            {
                // If the session throws a NetworkException while updating, it is disposed and set
                // to null. Every block below that needs the session is then skipped.
                try
                {
                    networkSession.Update();
                    
                }
                catch (NetworkException e)
                {
                    Console.WriteLine("Network failed to update:  " + e.ToString());
                    if (networkSession != null)
                    {
                        networkSession.Dispose();
                        networkSession = null;
                    }
                }
            }
            
            // Mirrors whether the session is in the Playing state into a shared WorldRules flag.
            if (networkSession != null && networkSession.SessionState == NetworkSessionState.Playing) WorldRules.gameplayScreenActive = true;
            else WorldRules.gameplayScreenActive = false;

            // World simulation, win handling and exit handling run only while this screen has
            // focus and is not covered.
            if (world != null && networkSession != null && !otherScreenHasFocus && !coveredByOtherScreen)
            {
                // After a win, every bot ship is killed and the world is disposed. Each gamer's
                // old ship is then killed, pending collision removals are applied, and a fresh
                // World is built for the current playfield.
                if (world.GameWon)
                {
                    foreach (BotShip b in world.botShips)
                    {
                        if (b != null)
                        {
                            b.Die(null, true);
                        }
                    }

                    world.Dispose();
                    world = null;

                    // Kill the old player ships
                    foreach (NetworkGamer g in networkSession.AllGamers)
                    {
                        PlayerData data = g.Tag as PlayerData;
                        if (data != null && data.Ship != null)
                        {
                            data.Ship.Die(null, true);
                        }
                    }

                    // Applied after every Die call and before the new World is created.
                    CollisionManager.Collection.ApplyPendingRemovals();

                    //and create a new world...
                    
                    world = new World(ScreenManager.GraphicsDevice, ScreenManager.Content, networkSession, playFields[WorldRules.currentPlayField]);

                    
                }
                else
                {
                    // Exit path. ExitScreen runs first, while the session still exists, so that
                    // its handlers can be detached. The world and session are then disposed.
                    // base.Update runs and the method returns early, so the code below never
                    // touches the fields that were just set to null.
                    if (world.GameExited)
                    {
                        if (!IsExiting)
                        {
                            ExitScreen();
                        }

                        if (world != null)
                        {
                            world.Dispose();
                            world = null;
                        }
                        if (networkSession != null)
                        {
                            networkSession.Dispose();
                            networkSession = null;
                        }
                        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                        return;
                    }
                    // Advances the preview world by the frame's elapsed seconds.
                    world.Update((float)gameTime.ElapsedGameTime.TotalSeconds, true);
                }

                
            }

            if (!otherScreenHasFocus && networkSession != null)
            {
                // The theme is unavailable if a trial build has it flagged off, or if its index is
                // beyond the unlocked Arenas count minus one. For example, with 2 arenas unlocked,
                // indices 0 and 1 pass and index 2 fails.
                if ((Guide.IsTrialMode && !arenaAvailableInTrialGame[WorldRules.currentPlayField]) || (WorldRules.currentPlayField > DalvaVo._achievementManager.CountUnlockedItems(AchievementType.Arenas) - 1))
                {
                    currentThemeAvailable = false;
                }
                else
                {
                    currentThemeAvailable = true;
                }

                // The same rule for the selected ship type, using the trial ship table and the
                // unlocked Ships count.
                if ((Guide.IsTrialMode && !shipAvailableInTrialGame[WorldRules.currentLocalShipType]) || (WorldRules.currentLocalShipType > DalvaVo._achievementManager.CountUnlockedItems(AchievementType.Ships) - 1))
                {
                    currentShipAvailable = false;
                }
                else
                {
                    currentShipAvailable = true;
                }

                // Update the player status if we are only menu networking
                if (networkSession.LocalGamers.Count > 0 && networkSession.SessionState == NetworkSessionState.Lobby)
                {
                    // Before ready, unavailable content takes priority. The wording depends on
                    // trial mode, and the combined message is used when both theme and ship are
                    // locked.
                    if (!networkSession.LocalGamers[0].IsReady)
                    {
                        if (!currentThemeAvailable && !currentShipAvailable)
                        {
                            MenuEntries[0] = Guide.IsTrialMode ? "Sorry! That Theme & Ship Are In The Full Game" : "Sorry! That Theme & Ship Have Not Been Unlocked";
                        }
                        else if (!currentThemeAvailable)
                        {
                            MenuEntries[0] = Guide.IsTrialMode ? "Sorry! That Theme Is In The Full Game" : "Sorry! That Theme Has Not Been Unlocked";
                        }
                        else if (!currentShipAvailable)
                        {
                            MenuEntries[0] = Guide.IsTrialMode ? "Sorry! That Ship Is In The Full Game" : "Sorry! That Ship Has Not Been Unlocked";
                        }
                        else
                        {
                            // Shows "Loading" until loadProgress reaches 100. The Y hint for the
                            // previous mission appears only when more than one mission is
                            // unlocked.
                            if (world.loadProgress == 100) MenuEntries[0] = (WorldRules.maxMissionIndex > 0) ? "X-Begin   Y-Previous Mission" : "X-Begin";
                            else MenuEntries[0] = "Loading";
                        }
                    }
                    else if (!networkSession.IsEveryoneReady)
                    {
                        // The local player is ready but at least one other gamer is not.
                        MenuEntries[0] = "Waiting for others...";
                    }
                    else if (!networkSession.IsHost)
                    {
                        // Everyone is ready, and a client waits for the host to start.
                        MenuEntries[0] = "Waiting for the host...";
                    }
                    else
                    {
                        // Only the host reaches this branch once everyone is ready; it starts the
                        // game from here.
                        MenuEntries[0] = "Starting the battle...";
                        networkSession.StartGame();
                    }
                }
                else if (networkSession.SessionState == NetworkSessionState.Playing)
                {
                    MenuEntries[0] = "Battle starting...";
                }

                // Once the session is Playing and the world reports Initialized, the same session
                // and world objects are passed to a new GameplayScreen.
                if (networkSession.SessionState == NetworkSessionState.Playing && world != null && world.Initialized)
                {
                    LoadingScreen.LoadButKeep(ScreenManager, true, new GameplayScreen(networkSession, world));
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        }

        /// <summary>
        /// Handles input for the MenuScreen
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // A null input is rejected before any session logic runs.
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // All input below acts on local gamer 0 and needs a live session.
            if (networkSession != null && networkSession.LocalGamers.Count > 0)
            {
                // Y steps back one mission and wraps from 0 to the limit. For example, with a
                // limit of 3, index 0 becomes 3.
                if (input.YPressed)
                {
                    WorldRules.currentMissionIndex--;
                    if (WorldRules.currentMissionIndex < 0) WorldRules.currentMissionIndex = WorldRules.maxMissionIndex;
                }
                // Ready toggles only after the world has fully loaded. An unavailable theme plays
                // a sound instead, and so does an unavailable ship, with the theme checked first.
                if (input.MarkReady && world.loadProgress == 100)
                {
                    if (!currentThemeAvailable)
                    {
                        AudioManager.PlaySoundEffect("EXPL_SelSimTheme");
                    }
                    else if (!currentShipAvailable)
                    {
                        AudioManager.PlaySoundEffect("EXPL_SelShip");
                    }
                    else networkSession.LocalGamers[0].IsReady = !networkSession.LocalGamers[0].IsReady; // toggle ready status
                }

                // Update the player data. The server will receive this information and broadcast it back 
                // to everyone else. Sending it to self does no harm
                PlayerData data = networkSession.LocalGamers[0].Tag as PlayerData;
                // Ship and arena edits are accepted only while the local gamer is not ready.
                if (data != null && !networkSession.LocalGamers[0].IsReady)
                {
                    bool updateData = false;
                    if (input.ShipColorChangeUp)
                    {
                        // Colour steps through BotShip's unique-colour helpers, which are given
                        // the session.
                        data.ShipColor = BotShip.GetNextUniqueColorIndex(data.ShipColor, networkSession);
                        updateData = true;
                    }
                    else if (input.ShipColorChangeDown)
                    {
                        data.ShipColor = BotShip.GetPreviousUniqueColorIndex(data.ShipColor, networkSession);
                        updateData = true;
                    }

                    if (input.ShipModelChangeUp)
                    {
                        // Ship variation cycles from 0 to 9; 9 plus one wraps to 0.
                        data.ShipVariation = (byte)((data.ShipVariation + 1) % 10);
                        updateData = true;
                    }
                    else if (input.ShipModelChangeDown)
                    {
                        // Stepping down from 0 wraps to 9, which avoids byte underflow.
                        if (data.ShipVariation == 0)
                        {
                            data.ShipVariation = 9;
                        }
                        else
                        {
                            data.ShipVariation = (byte)(data.ShipVariation - 1);
                        }
                        updateData = true;
                    }
                    // The local ship type is copied every time this runs, whether or not anything
                    // changed, so Update's availability check sees the current ship.
                    WorldRules.currentLocalShipType = (byte)data.ShipVariation;

                    // Packet layout: the PlayerData packet type as an int, then the serialized
                    // data, sent reliably and in order through local gamer 0.
                    if (updateData)
                    {
                        // Send a request to sync the ship data
                        packetWriter.Write((int)World.PacketTypes.PlayerData);
                        data.Serialize(packetWriter);
                        networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.ReliableInOrder);
                    }

                    //now broadcast a possible playfield change.
                    bool updateField = false;
                    // Only the host may change the arena. Stepping up wraps across the six
                    // playFields, so 5 becomes 0.
                    if (input.PlayFieldChangeUp && networkSession.IsHost)
                    {
                        WorldRules.currentPlayField++;
                        if (WorldRules.currentPlayField > playFields.GetLength(0) - 1) WorldRules.currentPlayField = 0;
                        updateField = true;
                    }
                    else if (input.PlayFieldChangeDown && networkSession.IsHost)
                    {
                        // Stepping down wraps the other way, so 0 becomes 5.
                        WorldRules.currentPlayField--;
                        if (WorldRules.currentPlayField < 0) WorldRules.currentPlayField = playFields.GetLength(0) - 1;
                        updateField = true;
                    }
                    // The playfield is sent when it changes and again whenever the Update frame
                    // counter is a multiple of ten. Packet layout: the PlayField type as an int,
                    // then the field index as an int.
                    if (updateField || (WorldRules.LobbyScreeenFrameCounter % 10) == 0) //send the playfield on change, and again every tenth frame...
                    {
                        // Send the updated theme to all clients.
                        packetWriter.Write((int)World.PacketTypes.PlayField);
                        packetWriter.Write(WorldRules.currentPlayField);

                        networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.ReliableInOrder);
                    }
                    // The arena's sound is previewed only on an actual change, not on the periodic
                    // resend.
                    if (updateField)
                    {
                        AudioManager.PlaySoundEffect(playFieldAudio[WorldRules.currentPlayField]);
                    }
                }
            }

            // Base menu input handling runs after the lobby-specific handling.
            base.HandleInput(input);
        }
        
        /// <summary>
        /// Method to handle selection on "Mark Ready" from the menus
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
        }
        /// <summary>
        /// End the network session.
        /// </summary>
        public void EndSession()
        {
            // Disposes the session only; the world and the event subscriptions are left as they
            // are.
            if (networkSession != null)
            {
                networkSession.Dispose();
                networkSession = null;
            }
        }

        /// <summary>
        /// OverRide the ExitScreen method instead of hooking what you need to do to go back.
        /// </summary>
        public override void ExitScreen()
        {
            //remove event handlers so they don't continue to execute when this screen is no longer on view.
            if (!IsExiting && networkSession != null)
            {
                networkSession.GamerJoined -= gamerJoinedHandler;
                networkSession.GameStarted -= gameStartedHandler;
                networkSession.SessionEnded -= sessionEndedHandler;
            }
            base.ExitScreen();
        }

        /// <summary>
        /// Fetches profiles one at a time: each completion stores its result and then starts the
        /// request for the next gamer index, until the index reaches AllGamers.Count.
        /// </summary>
        private void endGetProfile(IAsyncResult result)
        {
            // The gamer index travels as the async state object.
            int index = (int)result.AsyncState;
            int nextIndex = index + 1;

            profiles[index] = networkSession.AllGamers[index].EndGetProfile(result);
            if (nextIndex < networkSession.AllGamers.Count)
            {
                networkSession.AllGamers[nextIndex].BeginGetProfile(new AsyncCallback(endGetProfile), nextIndex);
            }
        }

        /// <summary>
        /// Resizes the profile array to the current gamer count and starts the chain at index 0, so
        /// at least one gamer must exist.
        /// </summary>
        private void getProfiles()
        {
            //queue up a bunch of async profile requests
            //we might be stuck with the profile for a while,
            //but maybe the net will be fast and we won't have
            //requested it yet anyway.
            profiles = new GamerProfile[networkSession.AllGamers.Count];
            networkSession.AllGamers[0].BeginGetProfile(new AsyncCallback(endGetProfile), 0);
        }

        /// <summary>
        /// For each local gamer signed in to Live, shows the host as waiting for players and a
        /// client as waiting in the lobby.
        /// </summary>
        public override void UpdatePresence()
        {
            if (!IsExiting && networkSession != null)
            {
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    SignedInGamer signedInGamer = gamer.SignedInGamer;

                    if (signedInGamer.IsSignedInToLive)
                    {
                        if (networkSession.IsHost)
                        {
                            signedInGamer.Presence.PresenceMode = GamerPresenceMode.WaitingForPlayers;
                        }
                        else
                        {
                            signedInGamer.Presence.PresenceMode = GamerPresenceMode.WaitingInLobby;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Draws the MainMenu screen
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            // The title is centred horizontally at 5.8 percent of the viewport height; the menu
            // sits at 12 percent and the tagline at 52 percent.
            Vector2 titlePosition = new Vector2((viewportSize.X - titleTexture.Width) / 2,
                    viewportSize.Y * 0.058f);
            Vector2 menuPosition = new Vector2(viewportSize.X / 2, viewportSize.Y * 0.12f);
            Vector2 taglinePosition = new Vector2((viewportSize.X - tagLineTexture.Width) / 2, viewportSize.Y * 0.52f);

            // We can make the menu zoom into view while it's transitioning.
            // We transition in and out in a squared fashion, so we need to adjust everything here with this relationship.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                menuPosition.Y += transitionOffset * 256;
            else
                menuPosition.Y += transitionOffset * 512;
            titlePosition.Y -= transitionOffset * 256;
            taglinePosition.Y += transitionOffset * 256;

            // Two columns of player slots. Gamer i uses column i % 2, so gamers 0 and 2 are on the
            // left and 1 and 3 are on the right. Each column moves down after every gamer drawn in
            // it.
            Vector2[] playerColorPositions = new Vector2[2];
            playerColorPositions[0] = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width * 0.345f, ScreenManager.GraphicsDevice.Viewport.Height * 0.3f);
            playerColorPositions[1] = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width * 0.68f, ScreenManager.GraphicsDevice.Viewport.Height * 0.28f);

            Color color = Color.White;

            //Draw sprites.
            ScreenManager.SpriteBatch.Begin();

            //Exact Zero alpha causes crash!
            ScreenManager.SpriteBatch.Draw(titleTexture, titlePosition, new Color(color.R, color.G, color.B, TransitionAlpha)); //Title image.
            // Both branches are empty, so host and client draw the same here.
            if (networkSession != null && networkSession.IsHost)
            {
            }
            else
            {
            }

            if (networkSession != null)
            {
                // Arena display name for the current playfield; it is measured only when a world
                // exists.
                string levelString = playFieldNames[WorldRules.currentPlayField];
                Vector2 stringSize = Vector2.Zero;
                Vector2 xOffsetPos = new Vector2(16, 16);
                Vector2 xOffsetIconPos = new Vector2(-60, 0);
                if (world != null)
                    stringSize = world.PlayerFont.MeasureString(levelString);
                // The arena icon is anchored at 64 percent of the width, 60 pixels below the
                // tagline, and drawn 60 pixels to the left of that point.
                Vector2 iconPosition = new Vector2(viewportSize.X * 0.64f, taglinePosition.Y + 60);
                Color iconColor = Color.White;
                // An arena locked by trial mode is drawn dimmed with a red X even when no world
                // exists. Otherwise the icon is drawn only with a world present, and it is dimmed
                // and crossed whenever the theme is unavailable for any reason.
                if ((Guide.IsTrialMode && !arenaAvailableInTrialGame[WorldRules.currentPlayField]))
                {
                    iconColor = Color.DarkGray*0.5f;
                    ScreenManager.SpriteBatch.Draw(WorldRules.levelIconTextures[WorldRules.currentPlayField], iconPosition + xOffsetIconPos, iconColor);
                    ScreenManager.SpriteBatch.Draw(WorldRules.RedXTexture, iconPosition + xOffsetIconPos + xOffsetPos, Color.White);
                }
                else
                {
                    if (world != null)
                    {
                        if (!currentThemeAvailable)
                            iconColor = Color.DarkGray * 0.5f;
                        ScreenManager.SpriteBatch.Draw(WorldRules.levelIconTextures[WorldRules.currentPlayField], iconPosition + xOffsetIconPos, iconColor);
                        if (!currentThemeAvailable)
                            ScreenManager.SpriteBatch.Draw(WorldRules.RedXTexture, iconPosition + xOffsetIconPos + xOffsetPos, Color.White);
                    }
                }

                //draw mission
                int missionTextOffsetX = ((int)iconPosition.X - 535);
                int missionTextSpacing = 200;
                Vector2 missionTextPosition = new Vector2(missionTextOffsetX, iconPosition.Y);
                if (WorldRules.currentMission != null)
                {
                    //title
                    ScreenManager.SpriteBatch.DrawString(world.PlayerFont, WorldRules.currentMission.missionTitle, missionTextPosition, Color.Orange, 0, new Vector2(0, 0), 0.8f, SpriteEffects.None, 0);
                    missionTextPosition.Y += 30;

                    //kills
                    ScreenManager.SpriteBatch.DrawString(world.PlayerFont, "Kills Required", missionTextPosition, Color.Orange, 0, new Vector2(0, 0), 0.6f, SpriteEffects.None, 0);
                    missionTextPosition.X += missionTextSpacing;
                    // Numbers are shown by indexing WorldRules.stringList with the value, so each
                    // mission value must be within that list's length.
                    ScreenManager.SpriteBatch.DrawString(world.PlayerFont, WorldRules.stringList[WorldRules.currentMission.minKills], missionTextPosition, Color.Orange, 0, new Vector2(0, 0), 0.6f, SpriteEffects.None, 0);
                    missionTextPosition.Y += 20;
                    missionTextPosition.X = missionTextOffsetX;

                    //deaths
                    ScreenManager.SpriteBatch.DrawString(world.PlayerFont, "Respawns Available", missionTextPosition, Color.Orange, 0, new Vector2(0, 0), 0.6f, SpriteEffects.None, 0);
                    missionTextPosition.X += missionTextSpacing;
                    ScreenManager.SpriteBatch.DrawString(world.PlayerFont, WorldRules.stringList[WorldRules.currentMission.maxDeaths], missionTextPosition, Color.Orange, 0, new Vector2(0, 0), 0.6f, SpriteEffects.None, 0);
                    missionTextPosition.Y += 20;
                    missionTextPosition.X = missionTextOffsetX;
                    
                    //enemies
                    ScreenManager.SpriteBatch.DrawString(world.PlayerFont, "Max Enemies", missionTextPosition, Color.Orange, 0, new Vector2(0, 0), 0.6f, SpriteEffects.None, 0);
                    missionTextPosition.X += missionTextSpacing;
                    ScreenManager.SpriteBatch.DrawString(world.PlayerFont, WorldRules.stringList[WorldRules.currentMission.numBots], missionTextPosition, Color.Orange, 0, new Vector2(0, 0), 0.6f, SpriteEffects.None, 0);
                    missionTextPosition.X += 30;
                    ScreenManager.SpriteBatch.DrawString(world.PlayerFont, "(Skill", missionTextPosition, Color.Orange, 0, new Vector2(0, 0), 0.6f, SpriteEffects.None, 0);
                    missionTextPosition.X += 50;
                    ScreenManager.SpriteBatch.DrawString(world.PlayerFont, WorldRules.stringList[WorldRules.currentMission.skillOfBots], missionTextPosition, Color.Orange, 0, new Vector2(0, 0), 0.6f, SpriteEffects.None, 0);
                    missionTextPosition.X += 10;
                    ScreenManager.SpriteBatch.DrawString(world.PlayerFont, ")", missionTextPosition, Color.Orange, 0, new Vector2(0, 0), 0.6f, SpriteEffects.None, 0);
                    
                    // Draw copies the displayed mission's bot count, kill target, death limit and
                    // time limit into WorldRules on every frame that a mission is set.
                    WorldRules.totalBotShips = WorldRules.currentMission.numBots;
                    WorldRules.KillsRequired = WorldRules.currentMission.minKills;
                    WorldRules.maxDeaths = WorldRules.currentMission.maxDeaths;
                    WorldRules.secondsAllowed = WorldRules.currentMission.secondsAllowed;
                }
                //Important, here!
                for (int i = 0; i < networkSession.AllGamers.Count; i++)
                {
                    
                    // Draws each gamer's ship and colour in its slot. The final argument passes on
                    // whether the selected ship is available.
                    if (world != null) world.DrawSinglePlayerData((float)gameTime.TotalGameTime.TotalSeconds, networkSession.AllGamers[i], playerColorPositions[i%2], ScreenManager.SpriteBatch, true, false, currentShipAvailable);
                    playerColorPositions[i % 2].Y += ScreenManager.GraphicsDevice.Viewport.Height * .075f;
                }

                // ok ship has not been valid
                xOffsetIconPos = new Vector2(-60, -240);
                if (!currentShipAvailable)
                {
                    ScreenManager.SpriteBatch.Draw(WorldRules.RedXTexture, iconPosition + xOffsetIconPos + xOffsetPos, Color.White);
                }

            }
            // Closes the sprite batch opened above before the base menu draws.
            ScreenManager.SpriteBatch.End();
            base.Draw(gameTime);
        }


        /// <summary>
        /// Event handler for when the exit confirmation is accepted.
        /// </summary>
        void ExitMessageBoxAccepted(object sender, EventArgs e)
        {
            // Same teardown order as the world-exit path: ExitScreen first, while handlers can
            // still be detached, then the world, then the session.
            if (!IsExiting)
            {
                ExitScreen();
            }

            if (world != null)
            {
                world.Dispose();
                world = null;
            }
            if (networkSession != null)
            {
                networkSession.Dispose();
                networkSession = null;
            }
        }


        /// <summary>
        /// Back asks for confirmation, and the host gets a stronger warning. Only accepting the box
        /// tears the lobby down.
        /// </summary>
        protected override void OnCancel()
        {

            // Add a "Are you sure to go back? question"
            string quitMessage = "Exit the lobby?";

            if (networkSession != null && networkSession.IsHost)
                quitMessage = "It is unusual for the HOST to exit the lobby \nAre you sure?";

            MessageBoxScreen confirmExitGameMessageBox = new MessageBoxScreen(quitMessage, false);
            confirmExitGameMessageBox.Accepted += ExitMessageBoxAccepted;


            ScreenManager.AddScreen(confirmExitGameMessageBox);
        }


        /// <summary>
        /// Event handler for when a host or local player has left the game and ended the
        /// session.
        /// </summary>
        void networkSession_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            // When the session ends, this runs the same teardown as an accepted exit, so the lobby
            // closes.
            if (!IsExiting)
            {
                ExitScreen();
            }

            if (world != null)
            {
                world.Dispose();
                world = null;
            }
            if (networkSession != null)
            {
                networkSession.Dispose();
                networkSession = null;
            }
        }

        /// <summary>
        /// Event handler for when the host starts the game. Note that the same handler is used on
        /// all machines, whether they are a network client, server, or a combination of both.
        /// </summary>
        void networkSession_GameStarted(object sender, GameStartedEventArgs e)
        {
            //
            // Finish initialization of things in host only
            // We could have done this in the constructor but we want to leave the host and slaves in 
            // the same state
            if (networkSession != null && networkSession.IsHost && world != null)
            {
                // On the host only, the world is generated when the game starts.
                world.GenerateWorld();
            }
        }

        /// <summary>
        /// Event handler for when someone joins the party.
        /// </summary>
        void networkSession_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            // Every join restarts the profile chain over the whole gamer list. The loop then finds
            // the newcomer's index.
            getProfiles();
            for (int g = 0; g < networkSession.AllGamers.Count; g++)
            {
                if (networkSession.AllGamers[g] == e.Gamer)
                {
                    // And it is added to context of the Gamer
                    PlayerData playerData = new PlayerData();
                    e.Gamer.Tag = playerData;

                    // Set defaults - don't really need these any way as we can't un-ready
                    // but its good for defaults incase this is changed    

                    // Set the cvlour and other data based on the location in the list
                    // This should work for network clients as it will be added in order
                    // we double up the same skin but with a different colour
                    playerData.ShipVariation = (byte)(g % 4);
                    playerData.ShipColor = (byte)g;

                    //Kill the profile picture
                    if (profilePicture[g] != null)
                        profilePicture[g] = null;
                }
            }

            // Send our data to the gamer who joined
            if ((networkSession.LocalGamers.Count > 0) && (!e.Gamer.IsLocal))
            {
                PlayerData playerData = networkSession.LocalGamers[0].Tag as PlayerData;
                if (playerData != null)
                {
                    // Send an acccept packet
                    packetWriter.Write((int)World.PacketTypes.PlayerData);
                    playerData.Serialize(packetWriter);
                    networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.ReliableInOrder, e.Gamer);
                }
            }

        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Finalizes an instance of the SPLobbyScreen class.
        /// </summary>
        ~SPLobbyScreen()
        {
            // The finalizer passes false, so no managed objects are released from it.
            Dispose(false);
        }

        /// <summary>
        /// Calls Dispose with true to fee managed objects, then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            // Releases managed objects and then stops the finalizer from running.
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// This tidies up the object
        /// </summary>
        /// <param name="disposing">If true will make sure our managed objects are cleaned up</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the world and closes the packet writer, under a
            // lock on this instance; the network session is not disposed here.
            if (disposing)
            {
                lock (this)
                {
                    if (world != null)
                    {
                        world.Dispose();
                        world = null;
                    }

                    if (packetWriter != null)
                    {
                        packetWriter.Close();
                        packetWriter = null;
                    }
                }
            }
        }
        #endregion


    }

}
