/*
 * Runs the networked pre-battle lobby. It owns a World that loads gameplay graphics a step at a
 * time while players wait. Menu entry 0 serves as a status line, and the screen lists every gamer
 * with their ship data and, for one second in three, their profile picture. HandleInput lets the
 * first local gamer toggle ready and pick a ship color and model, and lets the host cycle the
 * arena; each change goes out as a PlayerData or PlayField packet through one shared PacketWriter.
 * Update pumps the session, rebuilds the world after a won game, and, once the host sees everyone
 * ready, starts the game and hands the session and world to a GameplayScreen. Session events
 * subscribed in LoadContent drive profile fetching, world generation and teardown, and ExitScreen
 * removes them while the session still exists.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace DalvaVo
{
    /// <summary>
    /// Pre-battle lobby where players go to customize their 
    /// ship and say when they are ready to go.
    /// </summary>
    public class LobbyScreen : MenuScreen, IDisposable
    {
        const string instructions = "Press X when ready to go, \nLB--  (Change Color)  ++RB , \nLT--  (Change  Ship)  ++RT";

        Texture2D titleTexture = null;
        Texture2D hostTagLineTexture = null;
        Texture2D tagLineTexture = null;
        /// <summary>
        /// Both arrays are static, so they are shared by every LobbyScreen instance and indexed by
        /// a gamer's position in AllGamers; a cached picture outlives the screen until GamerJoined
        /// clears that slot.
        /// </summary>
        static Texture2D[] profilePicture = new Texture2D[World.MaximumPlayers];
        static GamerProfile[] profiles = new GamerProfile[World.MaximumPlayers];

        /// <summary>
        /// These four arrays run in parallel and are indexed by WorldRules.currentPlayField, so all
        /// must keep the same length (six here). Play field wrapping in HandleInput uses
        /// playFields' length to bound the index for the others.
        /// </summary>
        public static readonly bool[] arenaAvailableInTrialGame = { true, true, false, false, false, false };

        /// <summary>
        /// The internal play field name is passed to the World constructor, while the matching
        /// playFieldNames entry is the text drawn on screen.
        /// </summary>
        public static readonly string[] playFields = { "DeathLoop", "SpacePort", "RetroHero", "QuantumComp", "PrisonYard", "Dustbowl" };
        public static readonly string[] playFieldAudio = { "ARENALoop", "ARENASpacePort", "ARENARetro", "ARENAQuantumComp", "ARENAPrisonYard", "ARENADustBowl" };
        public static readonly string[] playFieldNames = { "Death Loop", "Space Port", "Retro Hero", "Quantum Comp", "Prison Yard", "Dustbowl" };
        World world = null;
        bool currentThemeAvailable = false;
        bool currentShipAvailable = false;
        private NetworkSession networkSession;
        /// <summary>
        /// Gets the current network session object.
        /// </summary>
        public NetworkSession NetworkSession
        {
            get { return networkSession; }
        }

        /// <summary>
        /// One writer is reused for every packet this screen sends: it is written to and then
        /// handed to SendData each time.
        /// </summary>
        PacketWriter packetWriter = new PacketWriter();

        /// <summary>
        /// The delegates are kept in fields so that ExitScreen can unsubscribe the very same
        /// instances that LoadContent subscribed.
        /// </summary>
        EventHandler<NetworkSessionEndedEventArgs> sessionEndedHandler;
        EventHandler<GameStartedEventArgs> gameStartedHandler;
        EventHandler<GamerJoinedEventArgs> gamerJoinedHandler;


        /// <summary>
        /// Constructs a new lobby screen.
        /// </summary>
        public LobbyScreen(NetworkSession networkSession)
        {
            // A null session is rejected up front because nearly every method dereferences it;
            // later code only tolerates null after the screen itself has disposed the session.
            if (networkSession == null)
                throw new ArgumentNullException("networkSession");

            
            this.networkSession = networkSession;

            // Add a place to put our sign-in status.
            MenuEntries.Add("");

            TransitionOnTime = TimeSpan.FromSeconds(.5);
            TransitionOffTime = TimeSpan.FromSeconds(.0);

            gamerJoinedHandler =
                new EventHandler<GamerJoinedEventArgs>(networkSession_GamerJoined);
            gameStartedHandler =
                new EventHandler<GameStartedEventArgs>(networkSession_GameStarted);
            sessionEndedHandler =
                new EventHandler<NetworkSessionEndedEventArgs>(networkSession_SessionEnded);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            titleTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/LobbyHeader01");
            hostTagLineTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/LobbyTaglineHost01");
            tagLineTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/LobbyTagline01");

            // The world is built for whichever arena is current when the screen loads; Update
            // builds a replacement the same way after a won game.
            world = new World(ScreenManager.GraphicsDevice, ScreenManager.Content, networkSession, playFields[WorldRules.currentPlayField]);

            // Handlers are attached here rather than in the constructor, so session events only
            // reach this screen once its content and world exist.
            networkSession.GamerJoined += gamerJoinedHandler;
            networkSession.GameStarted += gameStartedHandler;
            networkSession.SessionEnded += sessionEndedHandler;
        }


        /// <summary>
        /// Irregular update (can rely on own count)
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // delay some things from happening because they introduce latency so we want to make sure
            // that the gameplay screen isn't present
            // this is increased because from here we transition to otehr screens
            if (world != null && world.loadProgress < 100 && WorldRules.LobbyScreeenFrameCounter > 60 &&
                WorldRules.LobbyScreeenFrameCounter % 10 == 0)
            {
                world.loadGameplayGraphics(ScreenManager.Content, world.loadProgress);
            }
            // This counter is shared through WorldRules. HandleInput also reads it to time the
            // periodic play field broadcast.
            WorldRules.LobbyScreeenFrameCounter++;

            // The menu offsets are reapplied every frame to place the status entry at this
            // screen's fixed spot.
            menuYOffset = 180;
            menuXOffset = -232;
            
            // Update the network session.
            if (networkSession != null)
            {
                try
                {
                    // If pumping the session throws a NetworkException, the session is disposed
                    // and nulled. Every later check in Update, HandleInput and Draw then treats
                    // the lobby as disconnected.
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

            // Other code reads this shared flag to tell whether a battle is in progress; it is
            // true only while a live session reports the Playing state.
            if (this.networkSession != null &&
                this.networkSession.SessionState == NetworkSessionState.Playing)
                WorldRules.gameplayScreenActive = true;
            else
                WorldRules.gameplayScreenActive = false;

            // The world is only advanced while this screen is on top and unobscured, so a message
            // box or the gameplay screen freezes the lobby world.
            if (world != null && networkSession != null && !otherScreenHasFocus && !coveredByOtherScreen)
            {
                // After a won game, the old world is torn down and every gamer's ship is killed so
                // that all ships respawn together. Pending collision removals are applied before a
                // new world is built for the current arena.
                if (world.GameWon)
                {
                    //unload old level, update player rank, then load a new one
                    world.Dispose();
                    world = null;

                    foreach (NetworkGamer gamer in networkSession.AllGamers)
                    {
                        PlayerData data = gamer.Tag as PlayerData;

                        // Blow up their ship so that they
                        // will wait and respawn simultaneously.
                        if (data != null)
                        {
                            if (data.Ship != null)
                            {
                                // Ships are only reached through each gamer's PlayerData tag;
                                // gamers whose tag is missing or not PlayerData are skipped.
                                data.Ship.Die(null, true);
                            }
                        }
                    }
                    CollisionManager.Collection.ApplyPendingRemovals();

                    world = new World(ScreenManager.GraphicsDevice, ScreenManager.Content, networkSession, playFields[WorldRules.currentPlayField]);
                }
                else if (world.GameExited)
                {
                    // ExitScreen must run before the session is disposed. It only unsubscribes the
                    // session events while networkSession is non-null, so the reverse order would
                    // leave the handlers attached.
                    if (IsExiting == false)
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

                    // The base update still runs before the early return so that the screen's own
                    // transition and exit can progress.
                    base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                    // Returning here skips the lobby status logic below.
                    return;
                }
                else
                {
                    // Update our world.
                    world.Update((float)gameTime.ElapsedGameTime.TotalSeconds, true);
                }
            }

            // A session that failed or ended during the update above is gone: no status to show.
            if (otherScreenHasFocus == false && networkSession != null)
            {
                // A theme counts as unavailable if trial mode is on and the arena is marked off
                // for trial, or if its index is past the unlocked arena count. For example, with 2
                // arenas unlocked, indices 0 and 1 are allowed, and index 2 > 2 - 1 marks it
                // unavailable.
                if ((Guide.IsTrialMode && arenaAvailableInTrialGame[WorldRules.currentPlayField] == false) ||
                    WorldRules.currentPlayField > 
                    DalvaVo._achievementManager.CountUnlockedItems(AchievementType.Arenas) -1)
                {
                    currentThemeAvailable = false;
                }
                else
                {
                    currentThemeAvailable = true;
                }

                // Only the first local gamer's ready state drives the status text. The branches go
                // from not ready, to waiting on others, to waiting on the host, to starting.
                if (networkSession.LocalGamers.Count > 0 &&
                    networkSession.SessionState == NetworkSessionState.Lobby)
                {
                    //not ready
                    if (!networkSession.LocalGamers[0].IsReady)
                    {
                        if (currentThemeAvailable == false)
                        {
                            MenuEntries[0] = Guide.IsTrialMode ? 
                                "Sorry! That Theme Is In The Full Game" : 
                                "Sorry! That Theme Has Not Been Unlocked";
                        }
                        else
                        {
                            // The Y-invite hint is shown only to the host of a session that is not
                            // system link. The ready hint waits until world loading has reached
                            // 100.
                            if (world.loadProgress == 100)
                                MenuEntries[0] = networkSession.IsHost && networkSession.SessionType != NetworkSessionType.SystemLink ?
                                    "X-Ready  Y-Invite Friend" : "X-Ready";
                            else 
                                MenuEntries[0] = "Loading";
                        }
                        
                    }
                    //ready
                    else
                    {
                        if (networkSession.IsEveryoneReady == false)
                        {
                            MenuEntries[0] = "Waiting for others...";
                        }
                        else if (networkSession.IsHost == false)
                        {
                            MenuEntries[0] = "Waiting for the host...";
                        }
                        else
                        {
                            // Only the host calls StartGame, and only once every gamer reports
                            // ready; everyone else keeps showing a waiting message.
                            MenuEntries[0] = "Starting the battle...";
                            networkSession.StartGame();
                        }
                    }

                }
                else if (networkSession.SessionState == NetworkSessionState.Playing)
                {
                    MenuEntries[0] = "Battle starting...";
                }

                // The switch to gameplay waits until the session is Playing and the world reports
                // itself initialized. The same session and world objects are then passed on to the
                // GameplayScreen.
                if (networkSession.SessionState == NetworkSessionState.Playing)
                {
                    if (world != null && world.Initialized == true)
                    {
                        LoadingScreen.LoadButKeep(ScreenManager, true,
                                               new GameplayScreen(networkSession, world));
                    }
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        /// <summary>
        /// Handles input for the lobby screen.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Input is required. Everything else is skipped when there is no session or no local
            // gamer, because all actions go through LocalGamers[0].
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            if (networkSession != null && networkSession.LocalGamers.Count > 0)
            {
                // Y opens the platform's game-invite UI for the first local gamer's controller,
                // unless the Guide is already showing.
                if (input.YPressed && !Guide.IsVisible)
                {
                    Guide.ShowGameInvite(
                        networkSession.LocalGamers[0].SignedInGamer.PlayerIndex, null);
                }

                // The ready toggle is ignored until the world has finished loading. If the
                // selected theme is locked, a sound plays and the ready state stays as it was.
                if (input.MarkReady && world.loadProgress == 100)
                {
                    if (currentThemeAvailable == false)
                    {
                        AudioManager.PlaySoundEffect("EXPL_SelSimTheme");
                    }
                    else
                        networkSession.LocalGamers[0].IsReady =
                       !networkSession.LocalGamers[0].IsReady;
                }

                PlayerData data = networkSession.LocalGamers[0].Tag as PlayerData;
                // Ship and arena choices can only change while the first local gamer is not ready,
                // so nothing changes after committing.
                if (data != null && !networkSession.LocalGamers[0].IsReady)
                {
                    bool dataModified = false;


                    // Process input for changing color.
                    if (input.ShipColorChangeUp)
                    {
                        // Color changes go through BotShip helpers that receive the session, so
                        // the chosen index can be checked against the other gamers' colors.
                        data.ShipColor = BotShip.GetNextUniqueColorIndex(data.ShipColor,
                                                                       networkSession);
                        dataModified = true;
                    }
                    else if (input.ShipColorChangeDown)
                    {
                        data.ShipColor = BotShip.GetPreviousUniqueColorIndex(data.ShipColor,
                                                                       networkSession);
                        dataModified = true;
                    }

                    // Process input for changing ship.
                    if (input.ShipModelChangeUp)
                    {
                        // The ship variation cycles through 0..9. For example, 9 + 1 = 10, and 10
                        // % 10 wraps it to 0.
                        data.ShipVariation = (Byte)((data.ShipVariation + 1) % 10);
                        dataModified = true;
                    }
                    else if (input.ShipModelChangeDown)
                    {
                        // Stepping down wraps from 0 to 9 by hand, because decrementing a byte
                        // below zero would wrap to 255 rather than 9.
                        if (data.ShipVariation == 0)
                        {
                            data.ShipVariation = 9;
                        }
                        else
                        {
                            data.ShipVariation -= 1;
                        }
                        dataModified = true;
                    }

                    // If changes were made, send the new data to all players.
                    if (dataModified)
                    {
                        // A PlayerData packet is the packet type as an int, followed by the
                        // serialized PlayerData. It is sent reliably and in order to every gamer
                        // in the session.
                        packetWriter.Write((int)World.PacketTypes.PlayerData);
                        data.Serialize(packetWriter);
                        networkSession.LocalGamers[0].SendData(packetWriter,
                                            SendDataOptions.ReliableInOrder);
                    }

                    bool playFieldDataModified = false;
                    /**
                     * HOST ONLY
                     * */
                    // Process input for changing play field.
                    if (input.PlayFieldChangeUp && networkSession.IsHost)
                    {
                        // The host's arena index wraps at both ends. For example, with six play
                        // fields, 5 + 1 = 6 > 5 sets it to 0, and 0 - 1 = -1 sets it to 5.
                        WorldRules.currentPlayField++;
                        if (WorldRules.currentPlayField > playFields.GetLength(0) - 1)
                            WorldRules.currentPlayField = 0;

                        playFieldDataModified = true;
                    }
                    else if (input.PlayFieldChangeDown && networkSession.IsHost)
                    {
                        WorldRules.currentPlayField--;
                        if (WorldRules.currentPlayField < 0)
                            WorldRules.currentPlayField = playFields.GetLength(0) - 1;

                        playFieldDataModified = true;
                    }

                    // Because && binds tighter than ||, this sends when the arena changed, or when
                    // the lobby frame counter is a multiple of SECSPERMINUTE and more than one
                    // gamer is present. Either way, only the host writes the packet.
                    if (playFieldDataModified
                        || WorldRules.LobbyScreeenFrameCounter % Constant.SECSPERMINUTE == 0 
                        && networkSession.AllGamers.Count > 1)
                    {
                        if (networkSession.IsHost)
                        {
                            // A PlayField packet carries the type, the arena index and
                            // WorldRules.secondsAllowed, in that order, sent in order but without
                            // the reliable option.
                            packetWriter.Write((int)World.PacketTypes.PlayField);
                            packetWriter.Write(WorldRules.currentPlayField);
                            packetWriter.Write(WorldRules.secondsAllowed);
                            networkSession.LocalGamers[0].SendData(packetWriter,
                                                SendDataOptions.InOrder);
                        }
                    }

                    if (playFieldDataModified)
                    {
                        // Each arena has its own announcement sound, picked from playFieldAudio at
                        // the same index as the newly selected arena.
                        AudioManager.PlaySoundEffect(playFieldAudio[WorldRules.currentPlayField]);
                    }
                }
            }

            base.HandleInput(input);
        }


        /// <summary>
        /// Selecting the status entry does nothing.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
        }

        /// <summary>
        /// The session is disposed and nulled, so the null checks throughout Update, HandleInput
        /// and Draw stop all session work afterward.
        /// </summary>
        public void EndSession()
        {
            if (this.networkSession != null)
            {
                networkSession.Dispose();
                networkSession = null;
            }
        }

        /// <summary>
        /// When the lobby ends, we no longer need to know about
        /// session events.
        /// </summary>
        public override void ExitScreen()
        {
            // Unsubscribing happens only on the first exit call and only while the session object
            // still exists; once the session is nulled, there is nothing left to detach from.
            if (IsExiting == false && networkSession != null)
            {
                networkSession.GamerJoined -= gamerJoinedHandler;
                networkSession.GameStarted -= gameStartedHandler;
                networkSession.SessionEnded -= sessionEndedHandler;
            }

            base.ExitScreen();
        }


        private void endGetProfile(IAsyncResult result)
        {
            // The AsyncState is the gamer index that was passed to BeginGetProfile, so each
            // completed profile lands in the matching slot.
            int gamerNum = (int)result.AsyncState;

            int nextGamerNum = gamerNum + 1;

            profiles[gamerNum] =
                networkSession.AllGamers[gamerNum].EndGetProfile(result);

            // Profiles are fetched one at a time. Each completion starts the request for the next
            // gamer until AllGamers is exhausted; with three gamers, for example, the chain runs 0
            // → 1 → 2 and stops.
            if (nextGamerNum < networkSession.AllGamers.Count)
                networkSession.AllGamers[nextGamerNum].BeginGetProfile(
                    new AsyncCallback(endGetProfile), nextGamerNum);
        }

        private void getProfiles()
        {
            // The profile array is reallocated to the current gamer count before the chain
            // restarts at gamer 0, which drops all previously fetched profiles.
            profiles = new GamerProfile[networkSession.AllGamers.Count];
            networkSession.AllGamers[0].BeginGetProfile(new AsyncCallback(endGetProfile), 0);
        }


        /// <summary>
        /// Updates the user's tag line, to tell the world what game type we're
        /// currently playing.
        /// </summary>
        
        public override void UpdatePresence()
        {
            // Each local gamer signed in to Live is shown as hosting or joining a system-link
            // game, depending on whether this machine is the host.
            if (IsExiting == false && networkSession != null)
            {
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    SignedInGamer signedInGamer = gamer.SignedInGamer;

                    if (signedInGamer.IsSignedInToLive)
                    {
                        if (networkSession.IsHost)
                        {
                            signedInGamer.Presence.PresenceMode =
                                            GamerPresenceMode.HostingSystemLinkGame;
                        }
                        else
                        {
                            signedInGamer.Presence.PresenceMode =
                                            GamerPresenceMode.JoiningSystemLinkGame;
                        }
                    }
                }
            }
        }
        

        /// <summary>
        /// Draws the lobby screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            // TransitionPosition is squared, so the slide eases. The lobby content moves down 256
            // pixels times that offset while transitioning on, and 512 times it otherwise.
            Vector2 lobbyTopPosition = new Vector2(viewportSize.X / 2, viewportSize.Y * 0.12f);

            // If the screen is moving, update the lobby position.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                lobbyTopPosition.Y += transitionOffset * 256;
            else
                lobbyTopPosition.Y += transitionOffset * 512;

            // Both header textures are centered horizontally by subtracting their width from the
            // viewport width and halving the result. The title moves up during transitions while
            // the tag line moves down.
            Vector2 titlePosition = new Vector2((viewportSize.X - titleTexture.Width) / 2, viewportSize.Y * 0.045f);
            Vector2 tagLinePosition = new Vector2((viewportSize.X - tagLineTexture.Width) / 2, viewportSize.Y * 0.52f);
            titlePosition.Y -= transitionOffset * 256;
            tagLinePosition.Y += transitionOffset * 256;

            // Gamers alternate between two columns at 23% and 68% of the screen width, selected by
            // ii % 2. For example, gamer 0 goes left, gamer 1 right, and gamer 2 left one row
            // lower.
            Vector2[] playerListPosition = {    
                                              new Vector2(ScreenManager.GraphicsDevice.Viewport.Width * .23f,
                                                        ScreenManager.GraphicsDevice.Viewport.Height* 0.28f),
                                              new Vector2(ScreenManager.GraphicsDevice.Viewport.Width * .68f,
                                                        ScreenManager.GraphicsDevice.Viewport.Height* 0.28f)
                                          };
            //player select

            Color fadeColor = Color.White;
            ScreenManager.SpriteBatch.Begin();

            ScreenManager.SpriteBatch.Draw(titleTexture, titlePosition,
                                                     new Color(fadeColor.R, fadeColor.G, fadeColor.B, TransitionAlpha));

            // The host sees a different tag line graphic than the other players.
            if (networkSession != null && networkSession.IsHost)
                ScreenManager.SpriteBatch.Draw(hostTagLineTexture, tagLinePosition,
                                                     new Color(fadeColor.R, fadeColor.G, fadeColor.B, TransitionAlpha));
            else
                ScreenManager.SpriteBatch.Draw(tagLineTexture, tagLinePosition,
                                                     new Color(fadeColor.R, fadeColor.G, fadeColor.B, TransitionAlpha));

            //draw list of connected players
            if (networkSession != null)
            {
                string playFieldName = playFieldNames[WorldRules.currentPlayField];
                // The name's measured size stays zero while there is no world, and half of that
                // size is used as the origin to center the text.
                Vector2 size = Vector2.Zero;

                if (world != null)
                    size = world.PlayerFont.MeasureString(playFieldName);

                // The arena name sits at 71.5% of the screen width and 203 pixels below the tag
                // line. It is red when the arena is locked in trial mode and white otherwise.
                Vector2 boardNamePosition = new Vector2((float)(viewportSize.X * .715),
                                            tagLinePosition.Y + 203);


                if (Guide.IsTrialMode && arenaAvailableInTrialGame[WorldRules.currentPlayField] == false)
                {
                    ScreenManager.SpriteBatch.DrawString(world.PlayerFont, playFieldName,
                        boardNamePosition, Color.Red, 0, new Vector2(size.X/2, size.Y/2), 1.1f,
                        SpriteEffects.None, 0);
                }
                else
                {
                    if (world != null)
                        ScreenManager.SpriteBatch.DrawString(world.PlayerFont, playFieldName,
                            boardNamePosition, Color.White, 0, new Vector2(size.X/2, size.Y/2), 1.1f,
                            SpriteEffects.None, 0);
                }

                for (int ii = 0; ii < networkSession.AllGamers.Count; ii++)
                {
                    // Within each three-second cycle, the first second shows the profile-picture
                    // variant. For example, at 6200 ms, 6200 % 3000 = 200 < 1000 shows the
                    // picture, while at 4500 ms the remainder 1500 does not.
                    int index = ii;
                    bool showImage = false;
                    // Flicker through number every 3 seconds
                    if ((int)gameTime.TotalGameTime.TotalMilliseconds % (3 * 1000) < 1 * 1000)
                        showImage = true;
                    else
                        showImage = false;


                    if (showImage == false)
                    {
                        if (world != null)
                            world.DrawPlayerData((float)gameTime.TotalGameTime.TotalSeconds,
                                networkSession.AllGamers[index], playerListPosition[ii % 2],
                                ScreenManager.SpriteBatch, true, false);
                    }
                    else
                    {
                        if (profiles != null)
                        {
                            if (profiles[index] != null)
                            {
                                // A profile picture is decoded into a texture only once per slot
                                // and cached. GamerJoined disposes the slot's texture so that a
                                // new gamer in that position gets their own picture.
                                if (profilePicture[index] == null)
                                    using (System.IO.Stream picture = profiles[index].GetGamerPicture())
                                        profilePicture[index] = Texture2D.FromStream(ScreenManager.GraphicsDevice, picture);
                            }
                        }

                        if (world != null)
                            world.DrawPlayerData((float)gameTime.TotalGameTime.TotalSeconds,
                                networkSession.AllGamers[index], playerListPosition[ii % 2],
                                ScreenManager.SpriteBatch, true, true);
                    }



                    // Any cached picture is drawn 330 pixels right of the gamer's entry, centered
                    // on its own midpoint, at 70% scale.
                    if (profilePicture[index] != null)
                        ScreenManager.SpriteBatch.Draw(profilePicture[index],
                            playerListPosition[ii % 2] + new Vector2(330, 0),
                            null,
                            Color.White, 0, new Vector2(profilePicture[index].Width / 2,
                            profilePicture[index].Height / 2), .7f, SpriteEffects.None, 0);
                    // Move to next line.
                    playerListPosition[ii % 2].Y +=
                        ScreenManager.GraphicsDevice.Viewport.Height * .075f;
                }
            }

            ScreenManager.SpriteBatch.End();
            base.Draw(gameTime);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ExitMessageBoxAccepted(object sender, EventArgs e)
        {
            // This follows the same order as the GameExited path in Update: exit first so the
            // session events are detached, then dispose the world and the session.
            if (IsExiting == false)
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
        /// Pressing cancel will close the screen, but if it's the host,
        /// then an "Are you sure?" message box will appear.
        /// </summary>
        protected override void OnCancel()
        {
            string msg = "Exit the lobby?";

            // Cancelling always asks for confirmation; only the wording changes, warning the host
            // more strongly.
            if (networkSession != null && networkSession.IsHost)
                msg = "It is unusual for the HOST to exit the lobby \nAre you sure?";

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(msg,
                                                                           false);
            // The actual teardown happens only if the player accepts the message box.
            confirmExitMessageBox.Accepted += ExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox);
        }


        /// <summary>
        /// Event handler for when the host terminates the session.
        /// </summary>
        void networkSession_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            // When the session ends, the screen exits before disposal so that its event handlers
            // are removed while the session reference is still set.
            if (IsExiting == false)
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
        /// Event handler for when the host starts the game.
        /// </summary>
        void networkSession_GameStarted(object sender, GameStartedEventArgs e)
        {
            // If we are the host, create a new game.
            if (networkSession != null  && networkSession.IsHost)
            {
                // Only the host generates the world when the game starts; other machines skip this
                // step.
                if (world != null)
                    world.GenerateWorld();
            }
        }


        /// <summary>
        /// Event handler for when a new gamer joins the session.
        /// </summary>
        void networkSession_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            // Every join restarts the profile fetch chain for the whole session, so the profiles
            // array matches the new gamer count.
            getProfiles();

            // Find the corresponding NetworkGamer.
            for (int ii = 0; ii < networkSession.AllGamers.Count; ii++)
            {
                // The joining gamer is found by reference in AllGamers, so its position there sets
                // its starting ship data.
                if (networkSession.AllGamers[ii] == e.Gamer)
                {
                    // Create this gamer's initial tag data.
                    PlayerData data = new PlayerData();
                    e.Gamer.Tag = data;

                    // Assign their ship color and variation.
                    data.ShipVariation = (byte)(ii % 4);
                    data.ShipColor = (byte)ii;
                    if (profilePicture[ii] != null)
                    {
                        profilePicture[ii].Dispose();
                        profilePicture[ii] = null;
                    }
                }
            }

            // If we are a local gamer, and the newly joining gamer is remote,
            // broadcast our tag data, so the new gamer will know about us.
            if ((networkSession.LocalGamers.Count > 0) && !e.Gamer.IsLocal)
            {
                PlayerData data = networkSession.LocalGamers[0].Tag as PlayerData;

                if (data != null)
                {
                    packetWriter.Write((int)World.PacketTypes.PlayerData);
                    data.Serialize(packetWriter);
                    networkSession.LocalGamers[0].SendData(packetWriter,
                                        SendDataOptions.ReliableInOrder, e.Gamer);
                }
            }
        }

        /// <summary>
        /// Dispose
        /// below are resource disposal methods
        /// </summary>
        ~LobbyScreen()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }

        /// <summary>
        /// Dispose releases the managed resources and then suppresses the finalizer, which would
        /// otherwise call Dispose(false) and do nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose resources  
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the world and the packet writer. Both are nulled,
            // so a second call finds nothing left to release.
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
    }
}
