/*
 * Runs one networked arena match. It loads content in ten staged steps, turns a tiled map into
 * collision rectangles, free-space rectangles and a navigation mesh, then each frame exchanges
 * packets, simulates ships, bots and pickups, and draws the arena and player HUDs. Spawns, wins,
 * losses and world setup are decided by the host or by GenerateWorld and written to the shared
 * packetWriter. Every peer applies them only when ProcessPackets reads them back, and the host
 * goes through the same path. Static fields such as powerUps, localShips, dimensions and the
 * camera values are shared with other classes through the type rather than the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Storage;
using System.Threading;


using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;

using TiledLib;
using DalvaVo;

namespace DalvaVo
{
    public class World : IDisposable
    {
        #region Fields

        #region Generic
        /// <summary>
        /// Sets how many start positions GenerateWorld writes and Initialize reads from the
        /// WorldSetup packet, so every peer must hold the same value. The constructor copies it
        /// again from WorldRules, because a static keeps whatever an earlier World or other code
        /// left in it.
        /// </summary>
        public static int MaximumPlayers = WorldRules.MaxPlayers;
        const int winningScore = 10;
        const int numberOfAsteroids = 10;
        /// <summary>
        /// Size of the static powerUps array and the bound of every power-up loop. A null slot
        /// means the slot is free for the next PowerUpSpawn.
        /// </summary>
        const int numberOfPowerUps = 5;


        /// <summary>
        /// Seconds the host waits between power-up spawn packets once a slot is free. The running
        /// timer starts at 1 second, so the first spawn comes sooner.
        /// </summary>
        const float maximumPowerUpTimer = 2f;
        /// <summary>
        /// Seconds between bot-ship spawn packets. The first wait is botShipTimer's starting 1.5
        /// seconds instead.
        /// </summary>
        const float maximumBotShipTimer = 3f;
        /// <summary>
        /// Edge length in pixels of one map tile. Map cell (x, y) covers x*32 to x*32+32
        /// horizontally, and dimensions and every barrier rectangle are built from multiples of it.
        /// </summary>
        const int barrierSize = 32;

        /// <summary>
        /// The host sends bauble WorldData on the update where updatesSinceWorldDataSend has
        /// reached 30, then resets the counter to 0. That makes one packet every 31 updates, and
        /// SpawnShip also reuses the 30 as its taunt dice range.
        /// </summary>
        const int updatesBetweenWorldDataSend = 30;
        /// <summary>
        /// Read once, when the type is first initialised, from whatever MaximumPlayers held then.
        /// Later constructor assignments to MaximumPlayers do not change it. ShipData packets go
        /// out one update in every (this + 1).
        /// </summary>
        static int updatesBetweenStatusPackets = MaximumPlayers;

        /// <summary>
        /// levelTimer counts the mission's seconds and feeds WorldRules.secondsRemaining.
        /// tauntTimer runs for the length of the taunt clip that SpawnShip starts, and updateTimer
        /// turns its progress into tauntTime.
        /// </summary>
        Timer levelTimer = new Timer();
        Timer tauntTimer = new Timer();
        /// <summary>
        /// Becomes true only at the end of Initialize. Until then Update skips the simulation, and
        /// further WorldSetup packets are ignored, so the setup data is applied once.
        /// </summary>
        bool initialized = false;
        /// <summary>
        /// Latches the first win or failure decision on the host, so the outcome packets and
        /// achievement events are not repeated on every update. In non-local sessions the win
        /// branch leaves it false, and sending stops once the GameWon packet comes back.
        /// </summary>
        bool eventRegistered = false;

        bool timeOver = false;
        public bool Initialized { get { return initialized; } }
        public bool TimeOver { get { return timeOver; } set { timeOver = value; } }
        #endregion
        #region Gameplay Components

        /// <summary>
        /// Exactly ten baubles. WorldSetup and WorldData carry one entry per element, so the array
        /// length must match on every peer or the readers fall out of step.
        /// </summary>
        public Bauble[] baubles = new Bauble[10];
        /// <summary>
        /// One bot per WorldRules.totalBotShips. Initialize replaces the whole array, filling every
        /// slot with a new BotShip, so later loops meet null only before Initialize has run.
        /// </summary>
        public BotShip[] botShips = new BotShip[WorldRules.totalBotShips];
        /// <summary>
        /// Static and shared, so a new World starts with whatever a previous one left until
        /// Initialize nulls every slot.
        /// </summary>
        public static PowerUp[] powerUps = new PowerUp[numberOfPowerUps];
        /// <summary>
        /// Single slot that Update fills with the local player's active ship on every update. The
        /// host's bot spawn reads its Color to avoid giving a bot the player's colour, so it must
        /// be filled before the first bot spawn.
        /// </summary>
        public static Ship[] localShips = new Ship[1];


        /// <summary>
        /// Countdown timers in seconds. They only run while a free slot exists, and they reset to
        /// the maximum constants after a spawn packet is sent.
        /// </summary>
        float powerUpTimer = 1f;
        float botShipTimer = 1.5f;
        /// <summary>
        /// Pixel offset added to both camera axes in Draw. DrawPlayerData sets it to a decaying
        /// shake while the player's ship is dead.
        /// </summary>
        float cameraJiggle = 0;
        /// <summary>
        /// Static zoom factor used by Draw's camera matrix and view rectangle. Draw sets it to 0.2
        /// in overview mode, otherwise 1, and DrawPlayerData also writes it during the death
        /// sequence.
        /// </summary>
        public static float cameraZoom = 1f;

        List<Rectangle> cornerBarriers = new List<Rectangle>();
        /// <summary>
        /// Filled by buildArena with one-tile squares just outside the map: the vertical list at
        /// the left and right columns, the horizontal list at the top and bottom rows.
        /// </summary>
        List<Rectangle> verticalBarriers = new List<Rectangle>();
        List<Rectangle> horizontalBarriers = new List<Rectangle>();

        #endregion


        #region Network Fields

        /// <summary>
        /// Every packet starts with one of these values written as an Int32, and ProcessPackets
        /// casts it back. Peers must share the same member order, so appending keeps old numbers
        /// stable while inserting shifts every later value.
        /// </summary>
        public enum PacketTypes
        {
            PlayerData,
            ShipData,
            WorldSetup,
            WorldData,
            ShipInput,
            PowerUpSpawn,
            BotShipSpawn,
            ShipDeath,
            ShipSpawn,
            GameWon,
            MissionFailed,
            PlayField
        }

        /// <summary>
        /// Loaded in buildArena from the playField asset name. Draw depends on it and on the layers
        /// named Pickups, BehindDressing, InFront, Collision and Behind existing.
        /// </summary>
        TiledLib.Map map;
        /// <summary>
        /// Advances 0, 10, ... 100 through loadGameplayGraphics. Update only processes packets once
        /// it exceeds 90, which with these steps means the arena has been built. The lobby HUD
        /// draws it as a progress bar.
        /// </summary>
        public int loadProgress;
        /// <summary>
        /// One writer is reused for every outgoing packet. Each sender writes a whole packet and
        /// calls SendData before any other packet is started, so fields of two packets never mix.
        /// </summary>
        PacketWriter packetWriter = new PacketWriter();
        /// <summary>
        /// One reader holds the packet being handled. Each handler must read fields in exactly the
        /// order and widths the sender wrote them, because the next field is read from wherever the
        /// previous read stopped.
        /// </summary>
        PacketReader packetReader = new PacketReader();
        NetworkSession networkSession;

        int updatesSinceWorldDataSend = 0;
        int updatesSinceStatusPacket = 0;

        /// <summary>
        /// Static map size: barrierCounts in tiles, dimensions in pixels starting at (0,0). For a
        /// 40 by 25 map, dimensions is 1280 by 800.
        /// </summary>
        public static Point barrierCounts;
        public static Rectangle dimensions;

        /// <summary>
        /// Built in buildArena, with one node per merged free-space rectangle and connections where
        /// rectangles touch. It stays null until the last loading step.
        /// </summary>
        private NavigationMesh navigationMesh;
        public virtual NavigationMesh NavigationMesh
        {
            get
            {
                return navigationMesh;
            }
        }

        public bool GameExited
        {
            get { return gameExited; }
            set { gameExited = value; }
        } bool gameExited = false;

        public bool GameWon
        {
            get { return gameWon; }
            set { gameWon = value; }
        } bool gameWon = false;

        public bool GameLost
        {
            get { return gameLost; }
            set { gameLost = value; }
        }   bool gameLost = false;

        /// <summary>
        /// Holds the length of a taunt clip when SpawnShip starts one. From the next updateTimer
        /// call on, it holds tauntTimer.PercentComplete instead.
        /// </summary>
        public float TauntTime
        {
            get { return tauntTime; }
            set { tauntTime = value; }
        } float tauntTime = 0;

        /// <summary>
        /// -1 means no result yet. Both indexes are set from the Int32 carried by GameWon and
        /// MissionFailed packets and refer to positions in networkSession.AllGamers.
        /// </summary>
        public int WinnerIndex { get { return winnerIndex; } }   int winnerIndex = -1;
        public int LoserIndex { get { return loserIndex; } }   int loserIndex = -1;

        /// <summary>
        /// AllGamers indexes of every player tied on the top score, rebuilt on each simulated
        /// update.
        /// </summary>
        public List<int> HighScorers { get { return highScorers; } } 

        List<int> highScorers = new List<int>();

        /// <summary>
        /// LocalScreenPosition is the camera origin Draw last used. LocalShipPosition is the local
        /// ship's position, which every bot receives in CaptureInput.
        /// </summary>
        public static Vector2 LocalScreenPosition;
        public static Vector2 LocalShipPosition;

        public float CameraJiggle { get { return cameraJiggle; } set {cameraJiggle = value; } }

        /// <summary>
        /// Content asset name of the tiled map loaded by buildArena.
        /// </summary>
        string playField;
        #endregion



        #endregion
        #region Effects and Lighting
        /// <summary>
        /// Created at load step 10 and also handed to Ship.FXRenderer, so ships and the WorldRules
        /// effect pools draw through the same renderer.
        /// </summary>
        public Renderer levelFXRenderer;
        ParticleEffectManager particleEffectManager;
        public SpriteFont PlayerFont { get { return playerFont; } }
        public SpriteFont DigitsFont { get { return digitsFont; } }
        #endregion
        #region Sprite and Display



        SpriteBatch spriteBatch;
        Texture2D collisionRectTexture;
        Texture2D respawningTexture;
        Texture2D blankTexture;
        Texture2D playerHudOverlayTexture;
        Texture2D shieldTexture;
        Texture2D shipPropertiesTexture;
        Texture2D chatAbleTexture;
        Texture2D chatUnavailable;
        Texture2D chatMuteTexture;
        Texture2D chatTalkingTexture;
        Texture2D readyTexture;
        Texture2D notReadyTexture;
        Texture2D bubbleTexture;
        SpriteFont playerFont;
        SpriteFont digitsFont;


   
        /// <summary>
        /// Static per-variation bauble and hanger textures, filled at load step 90. The HUD methods
        /// index them by ship colour, so a colour index must be below Bauble.Variations.
        /// </summary>
        static Texture2D[] baubleTextures = new Texture2D[Bauble.Variations];
        static Texture2D[] baubleHangerTextures = new Texture2D[Bauble.Variations];


        #endregion


        #region Initialization

        /// <summary>
        /// Resets per-match flags and statics, rejects null arguments, stores the session, staggers
        /// this peer's status-packet counter, and loads the HUD assets. Gameplay content comes
        /// later through loadGameplayGraphics.
        /// </summary>
        public World(GraphicsDevice graphicsDevice, ContentManager contentManager, NetworkSession networkSession, string playField)
        {
            TimeOver = false;
            eventRegistered = false;
            MaximumPlayers = WorldRules.MaxPlayers;
            loadProgress = 0;
            this.playField = playField;

            if (graphicsDevice == null)
            {
                throw new ArgumentNullException("graphicsDevice");
            }
            if (contentManager == null)
            {
                throw new ArgumentNullException("contentManager");
            }
            if (networkSession == null)
            {
                throw new ArgumentNullException("networkSession");
            }

            this.networkSession = networkSession;

            // Starts the status counter at the local gamer's index, so peers send ShipData on
            // different updates. For example, with a threshold of 4, gamer 2 sends on its 3rd
            // update and gamer 0 on its 5th, then each every 5 updates.
            for (int i = 0; i < networkSession.AllGamers.Count; i++)
            {
                if (networkSession.AllGamers[i].IsLocal)
                {
                    updatesSinceStatusPacket = i;
                    break;
                }
            }

            spriteBatch = new SpriteBatch(graphicsDevice);
            LocalScreenPosition = Vector2.Zero;

            loadBasicGraphics(contentManager);
        }


        /// <summary>
        /// Loads the textures and fonts the lobby and HUD need before gameplay content exists. The
        /// constructor calls it, so DrawPlayerData works during loading.
        /// </summary>
        public void loadBasicGraphics(ContentManager contentManager)
        {
            // Load textures
            blankTexture = contentManager.Load<Texture2D>("Textures/graphHoriz");
            respawningTexture = contentManager.Load<Texture2D>("Textures/RespawningGFX");
            shipPropertiesTexture = contentManager.Load<Texture2D>("Textures/Ships/shipProperties");
            shieldTexture = contentManager.Load<Texture2D>("Textures/UIShield");
            chatUnavailable = contentManager.Load<Texture2D>("Textures/chatUnavailable");
            chatAbleTexture = contentManager.Load<Texture2D>("Textures/chatAble");
            chatMuteTexture = contentManager.Load<Texture2D>("Textures/chatMute");
            chatTalkingTexture = contentManager.Load<Texture2D>("Textures/chatTalking");
            readyTexture = contentManager.Load<Texture2D>("Textures/ready");
            notReadyTexture = contentManager.Load<Texture2D>("Textures/XButton");
            playerHudOverlayTexture = contentManager.Load<Texture2D>("Textures/PlayerHudOverlay");
            bubbleTexture = contentManager.Load<Texture2D>("Textures/Powerups/powerupBubble");
            collisionRectTexture = contentManager.Load<Texture2D>("Textures/CollisionRect");

            // Load fonts
            playerFont = contentManager.Load<SpriteFont>("Fonts/MirLargeFont2");
            digitsFont = contentManager.Load<SpriteFont>("Fonts/DigitsFont");
        }

        /// <summary>
        /// Does one slice of loading per call, chosen by the value passed in, and then advances
        /// loadProgress by 10. The caller is expected to pass the current loadProgress each time.
        /// Any value that is not a multiple of 10 up to 90 loads nothing and leaves progress
        /// unchanged.
        /// </summary>
        public void loadGameplayGraphics(ContentManager contentManager, int percentProgress)
        {
            switch (percentProgress)
            {
                case (0):
                    Ship.LoadContent(contentManager);
                    loadProgress = 10;
                    break;
                case (10):
                    // The particle renderer is created before LoadParticles, which loads its
                    // content, and before ships are given it as their FXRenderer.
                    levelFXRenderer = new SpriteBatchRenderer { GraphicsDeviceService = DalvaVo.graphics };
                    Ship.FXRenderer = levelFXRenderer;
                    LoadParticles(contentManager);
                    loadProgress = 20;
                    break;
                case (20):
                    SuperMineProjectile.LoadContent(contentManager);
                    RocketProjectile.LoadContent(contentManager);
                    loadProgress = 30;
                    break;
                case (30):
                    Bauble.LoadContent(contentManager);
                    loadProgress = 40;
                    break;

                case (40):
                    LaserProjectile.LoadContent(contentManager);
                    MineProjectile.LoadContent(contentManager);
                    loadProgress = 50;
                    break;

                case (50):
                    WorldRules.LoadContent4LaserVFX(contentManager);
                    loadProgress = 60;
                    break;

                case (60):
                    DoubleLaserPowerUp.LoadContent(contentManager);
                    TripleLaserPowerUp.LoadContent(contentManager);
                    loadProgress = 70;
                    break;
                case (70):
                    RocketPowerUp.LoadContent(contentManager);
                    GhostPowerUp.LoadContent(contentManager);
                    TwoWayLaserPowerUp.LoadContent(contentManager);
                    ThreeWayLaserPowerUp.LoadContent(contentManager);
                    loadProgress = 80;
                    break;
                case (80):
                    TurboBoostPowerUp.LoadContent(contentManager);
                    X2PowerUp.LoadContent(contentManager);
                    MaxEnergyPowerUp.LoadContent(contentManager);
                    HealthRestorePowerUp.LoadContent(contentManager);
                    loadProgress = 90;
                    break;
                case (90):
                    for (int i = 0; i < Bauble.Variations; i++)
                    {
                        baubleTextures[i] = contentManager.Load<Texture2D>("Textures/Spheres/Sphere" + i);
                        baubleHangerTextures[i] = contentManager.Load<Texture2D>("Textures/Spheres/hanger" + i);
                    }

                    // The arena is built last, after every texture. Reaching 100 here is what lets
                    // Update start processing packets.
                    buildArena(contentManager);
                    loadProgress = 100;
                    break;
            }
        }

        /// <summary>
        /// Turns the map's Collision layer into solid barrier rectangles and free-space rectangles.
        /// It first merges runs of tiles along each row, then merges equal-width runs stacked
        /// vertically. The free-space rectangles become navigation nodes, linked where they touch.
        /// It clears the shared CollisionManager lists first, so it replaces any earlier arena.
        /// </summary>
        public void buildArena(ContentManager contentManager)
        {
            // Load map
            map = contentManager.Load<Map>(playField);

            // Calculate dimensions
            dimensions = new Rectangle(0, 0, map.Width * barrierSize, map.Height * barrierSize);
            // Tile counts are kept separately for the outer barrier loops.
            barrierCounts = new Point(map.Width, map.Height);

            navigationMesh = new NavigationMesh();

            // Reset Collision barrier rects
            CollisionManager.Collection.Clear();
            CollisionManager.Barriers.Clear();
            CollisionManager.FreeSpaceRectangles.Clear();

            // Generate Collision rectangles from map

            TileLayer collisionLayer;
            collisionLayer = map.GetLayer("Collision") as TileLayer;

            TileLayer pickupsLayer;
            pickupsLayer = map.GetLayer("Pickups") as TileLayer;

            bool newBarrier = false;
            bool newFreeSpace = false;

            // Row-major scan. Resetting both flags at the start of each row stops a run from
            // continuing onto the next row.
            for (int y = 0; y < map.Height; y++)
            {
                newBarrier = true;
                newFreeSpace = true;
                for (int x = 0; x < map.Width; x++)
                {
                    int countVertical = 0;
                    int countHorizontal = 0;

                    // Cells outside the collision layer or without a tile add nothing. A tile with
                    // no properties is neither barrier nor free space.
                    if (x < collisionLayer.Width && y < collisionLayer.Height && collisionLayer.Tiles[x, y] != null)
                    {
                        foreach (Property p in collisionLayer.Tiles[x, y].Properties)
                        {
                            switch (p.Name)
                            {
                                // Extends the last barrier when it ends exactly at this cell on
                                // the same row, otherwise starts a new 32x32 rectangle. Example:
                                // Solid cells at x = 4, 5, 6 on row 3 give (128,96,32,32), then
                                // width 64, then one rectangle (128,96,96,32).
                                case "Solid":
                                    if (newBarrier)
                                    {
                                        newBarrier = false;
                                        CollisionManager.Barriers.Add(new Rectangle(x * barrierSize, y * barrierSize, barrierSize, barrierSize));
                                        countVertical++;
                                    }
                                    else
                                    {
                                        // The Y and Right test is what keeps runs contiguous. A
                                        // gap, or a run from an earlier row, fails the test and
                                        // starts a new rectangle.
                                        if (CollisionManager.Barriers[CollisionManager.Barriers.Count - 1].Y == y * barrierSize && CollisionManager.Barriers[CollisionManager.Barriers.Count - 1].Right == x * barrierSize)
                                        {
                                            Rectangle newRect = new Rectangle(CollisionManager.Barriers[CollisionManager.Barriers.Count - 1].X, CollisionManager.Barriers[CollisionManager.Barriers.Count - 1].Y, CollisionManager.Barriers[CollisionManager.Barriers.Count - 1].Width + barrierSize, barrierSize);
                                            CollisionManager.Barriers.RemoveAt(CollisionManager.Barriers.Count - 1);
                                            CollisionManager.Barriers.Add(newRect);
                                        }
                                        else
                                        {
                                            CollisionManager.Barriers.Add(new Rectangle(x * barrierSize, y * barrierSize, barrierSize, barrierSize));
                                            countVertical++;
                                        }
                                    }
                                    break;

                                // Any property other than Solid counts as free space, and each
                                // property on a tile is handled, so a tile carrying several
                                // properties can add to both lists.
                                default:
                                    if (newFreeSpace)
                                    {
                                        newFreeSpace = false;
                                        CollisionManager.FreeSpaceRectangles.Add(new Rectangle(x * barrierSize, y * barrierSize, barrierSize, barrierSize));
                                        countHorizontal++;
                                    }
                                    else
                                    {
                                        if (CollisionManager.FreeSpaceRectangles[CollisionManager.FreeSpaceRectangles.Count - 1].Y == y * barrierSize && CollisionManager.FreeSpaceRectangles[CollisionManager.FreeSpaceRectangles.Count - 1].Right == x * barrierSize)
                                        {
                                            Rectangle newRect = new Rectangle(CollisionManager.FreeSpaceRectangles[CollisionManager.FreeSpaceRectangles.Count - 1].X, CollisionManager.FreeSpaceRectangles[CollisionManager.FreeSpaceRectangles.Count - 1].Y, CollisionManager.FreeSpaceRectangles[CollisionManager.FreeSpaceRectangles.Count - 1].Width + barrierSize, barrierSize);
                                            CollisionManager.FreeSpaceRectangles.RemoveAt(CollisionManager.FreeSpaceRectangles.Count - 1);
                                            CollisionManager.FreeSpaceRectangles.Add(newRect);
                                        }
                                        else
                                        {
                                            CollisionManager.FreeSpaceRectangles.Add(new Rectangle(x * barrierSize, y * barrierSize, barrierSize, barrierSize));
                                            countHorizontal++;
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            // One pair at most for each barrier, and one slot more for the loop below to read.
            int[] indexList = new int[CollisionManager.Barriers.Count + 1];
            // Each entry pairs the rectangle directly above (indexList) with the one directly
            // below it (tempIndexList). Rows are scanned top to bottom, so the upper rectangle's
            // index is smaller.
            int[] tempIndexList = new int[CollisionManager.Barriers.Count + 1];
            int pairCount = 0;
            foreach (Rectangle rect1 in CollisionManager.Barriers)
            {
                foreach (Rectangle rect2 in CollisionManager.Barriers)
                {
                    // A pair needs the same X and width, with the lower rectangle starting exactly
                    // where the upper one ends. The width test passes over rectangles already
                    // emptied to width 0.
                    if (rect1.X == rect2.X && rect1.Width == rect2.Width && rect1.Bottom == rect2.Y && rect1.Width != 0)
                    {
                        indexList[pairCount] = CollisionManager.Barriers.IndexOf(rect1);
                        tempIndexList[pairCount] = CollisionManager.Barriers.IndexOf(rect2);
                        pairCount++;
                    }
                }
            }

            // Runs from the last pair backwards, so the lowest pair in a column merges first.
            // Example: A above B above C gives pairs (A,B) and (B,C). (B,C) makes B 64 tall and
            // empties C, then (A,B) makes A 96 tall and empties B. The first step reads the spare
            // slot, whose entries stay 0.
            for (int i = pairCount; i >= 0; i--)
            {
                int index = indexList[i];
                int tempIndex = tempIndexList[i];

                Rectangle temp = new Rectangle();

                Rectangle tempItem = new Rectangle(CollisionManager.Barriers[index].X,
                    CollisionManager.Barriers[index].Y,
                    CollisionManager.Barriers[index].Width,
                    CollisionManager.Barriers[index].Height + CollisionManager.Barriers[tempIndex].Height);

                // Replacing items in place with RemoveAt and Insert keeps every stored index valid
                // while merging. The emptied lower rectangle is removed afterwards. The test
                // passes over the spare slot's zeros and any pair whose upper rectangle is first
                // in the list.
                if (index > 0)
                {
                    CollisionManager.Barriers.RemoveAt(index);
                    CollisionManager.Barriers.Insert(index, tempItem);

                    CollisionManager.Barriers.RemoveAt(tempIndex);
                    CollisionManager.Barriers.Insert(tempIndex, temp);
                }
            }

            // Drops the zero-width placeholders left by merging. It walks backwards so removals do
            // not shift indexes still to be visited.
            for (int i = CollisionManager.Barriers.Count - 1; i >= 0; i--)
            {
                if (CollisionManager.Barriers[i].Width == 0)
                    CollisionManager.Barriers.RemoveAt(i);
            }

            // The same vertical merge as for barriers, applied to free space so navigation nodes
            // cover as large areas as possible.
            int[] indexFreeSpaceList = new int[CollisionManager.FreeSpaceRectangles.Count + 1];
            int[] tempIndexFreeSpaceList = new int[CollisionManager.FreeSpaceRectangles.Count + 1];
            pairCount = 0;
            foreach (Rectangle rect1 in CollisionManager.FreeSpaceRectangles)
            {
                foreach (Rectangle rect2 in CollisionManager.FreeSpaceRectangles)
                {
                    if (rect1.X == rect2.X && rect1.Width == rect2.Width && rect1.Bottom == rect2.Y && rect1.Width != 0)
                    {
                        indexFreeSpaceList[pairCount] = CollisionManager.FreeSpaceRectangles.IndexOf(rect1);
                        tempIndexFreeSpaceList[pairCount] = CollisionManager.FreeSpaceRectangles.IndexOf(rect2);
                        pairCount++;
                    }
                }
            }

            // Processed last pair first, for the same chaining reason as the barrier merge.
            for (int i = pairCount; i >= 0; i--)
            {
                int index = indexFreeSpaceList[i];
                int tempIndex = tempIndexFreeSpaceList[i];

                Rectangle temp = new Rectangle();

                Rectangle tempItem = new Rectangle(CollisionManager.FreeSpaceRectangles[index].X,
                    CollisionManager.FreeSpaceRectangles[index].Y,
                    CollisionManager.FreeSpaceRectangles[index].Width,
                    CollisionManager.FreeSpaceRectangles[index].Height + CollisionManager.FreeSpaceRectangles[tempIndex].Height);

                if (index > 0)
                {
                    CollisionManager.FreeSpaceRectangles.RemoveAt(index);
                    CollisionManager.FreeSpaceRectangles.Insert(index, tempItem);

                    CollisionManager.FreeSpaceRectangles.RemoveAt(tempIndex);
                    CollisionManager.FreeSpaceRectangles.Insert(tempIndex, temp);
                }
            }

            for (int i = CollisionManager.FreeSpaceRectangles.Count - 1; i >= 0; i--)
            {
                if (CollisionManager.FreeSpaceRectangles[i].Width == 0)
                    CollisionManager.FreeSpaceRectangles.RemoveAt(i);
            }


            // Set up all the Mesh Nodes to describe the Connectiveness of the game space
            int meshCounter = 0;
            // Node ids follow the order of FreeSpaceRectangles. The polygon corners go top-left,
            // bottom-left, bottom-right, top-right, so Points[0] and Points[2] are opposite
            // corners.
            foreach (Rectangle freeSpaceRect in CollisionManager.FreeSpaceRectangles)
            {
                Vector2 topLeft = new Vector2(freeSpaceRect.Left, freeSpaceRect.Top);
                Vector2 botLeft = new Vector2(freeSpaceRect.Left, freeSpaceRect.Bottom);
                Vector2 botRight = new Vector2(freeSpaceRect.Right, freeSpaceRect.Bottom);
                Vector2 topRight = new Vector2(freeSpaceRect.Right, freeSpaceRect.Top);

                MeshNode n = new MeshNode(new Polygon(new Vector2[] { topLeft, botLeft, botRight, topRight }), meshCounter);
                navigationMesh.AddNodes(n);
                meshCounter++;
            }


            // Symmetric flag matrix marking node pairs already linked, so each touching pair gets
            // one AddConnection call.
            bool[,] connections = new bool[navigationMesh.Meshes.Count, navigationMesh.Meshes.Count];

            for (int i = 0; i < navigationMesh.Meshes.Count; i++)
            {
                for (int j = 0; j < navigationMesh.Meshes.Count; j++)
                {
                    Polygon polyA = navigationMesh.Meshes[i].Polygon;
                    // Rectangles are grown by one pixel in width and height, because
                    // Rectangle.Intersect of two rectangles that only share an edge is empty.
                    // Example: (0,0,64,32) and (64,0,32,32) become (0,0,65,33) and (64,0,33,33),
                    // which overlap in (64,0,1,33).
                    Rectangle recA = new Rectangle(
                        (int)polyA.Points[0].X,
                        (int)polyA.Points[0].Y,
                        (int)(polyA.Points[2].X - polyA.Points[0].X + 1),
                        (int)(polyA.Points[2].Y - polyA.Points[0].Y + 1));
                    Polygon polyB = navigationMesh.Meshes[j].Polygon;
                    Rectangle recB = new Rectangle(
                        (int)polyB.Points[0].X,
                        (int)polyB.Points[0].Y,
                        (int)(polyB.Points[2].X - polyB.Points[0].X + 1),
                        (int)(polyB.Points[2].Y - polyB.Points[0].Y + 1));

                    //Add connections
                    Rectangle final = Rectangle.Intersect(recA, recB);
                    // Checks for overlap, distinct nodes, and a pair not already linked. Overlaps
                    // in grown rectangles also join nodes that touch only at a corner.
                    if (Rectangle.Intersect(recA, recB) != Rectangle.Empty && i != j && connections[i, j] == false)
                    {
                        // The boundary is the top edge of the overlap. In the example above it
                        // runs from (64,0) to (65,0).
                        Boundary b = new Boundary(new Vector2(final.Left, final.Top), new Vector2(final.Right, final.Top));

                        navigationMesh.AddConnection(navigationMesh.Meshes[i], navigationMesh.Meshes[j], b);
                        connections[i, j] = true;
                        connections[j, i] = true;
                    }
                }
            }

            // Create barriers at left and right
            verticalBarriers.Clear();
            // Starts at 1, so the top corner row gets no square. The right-hand column sits at X =
            // dimensions.Width, one tile beyond the last map column.
            for (int i = 1; i < barrierCounts.Y; i++)
            {
                verticalBarriers.Add(new Rectangle(
                    dimensions.X,
                    dimensions.Y + barrierSize * i,
                    barrierSize,
                    barrierSize));

                verticalBarriers.Add(new Rectangle(
                    dimensions.X + dimensions.Width,
                    dimensions.Y + barrierSize * i,
                    barrierSize,
                    barrierSize));
            }

            // Create barriers at top and bottom
            horizontalBarriers.Clear();
            // Same pattern along the top edge and the row just below the map's bottom edge.
            for (int i = 1; i < barrierCounts.X; i++)
            {
                horizontalBarriers.Add(new Rectangle(
                    dimensions.X + barrierSize * i,
                    dimensions.Y,
                    barrierSize,
                    barrierSize));

                horizontalBarriers.Add(new Rectangle(
                    dimensions.X + barrierSize * i,
                    dimensions.Y + dimensions.Height,
                    barrierSize,
                    barrierSize));
            }
        }


        void LoadParticles(ContentManager contentManager)
        {
            levelFXRenderer.LoadContent(contentManager);
        }

        /// <summary>
        /// Starts the level timer and builds the WorldSetup packet: a position for each of
        /// MaximumPlayers slots, then radius, variation, position and velocity for each bauble.
        /// Peers apply it only when the packet comes back through ProcessPackets into Initialize.
        /// </summary>
        public void GenerateWorld()
        {
            // Start counting down seconds remaining.
            levelTimer.Start(WorldRules.secondsAllowed);

            if (networkSession != null && networkSession.LocalGamers.Count > 0)
            {
                packetWriter.Write((int)PacketTypes.WorldSetup);

                // Slots without a gamer, or whose gamer has no ship, still write Vector2.Zero, so
                // Initialize can always read exactly MaximumPlayers positions.
                for (int i = 0; i < MaximumPlayers; i++)
                {
                    Vector2 myPosition = Vector2.Zero;

                    if (i < networkSession.AllGamers.Count)
                    {
                        PlayerData playerData = networkSession.AllGamers[i].Tag as PlayerData;

                        if (playerData != null && playerData.Ship != null)
                        {
                            playerData.Ship.Initialize();
                            // Ships are initialised before a spawn point is searched for. The
                            // second argument to FindSpawnPoint here is 2.5 ship radii.
                            myPosition = playerData.Ship.Position = CollisionManager.FindSpawnPoint(playerData.Ship, playerData.Ship.Radius * 2.5f);
                            playerData.Ship.Score = 0;
                            playerData.Ship.Deaths = 0;
                            playerData.Ship.BaubleCount = 0;
                        }
                    }
                    packetWriter.Write(myPosition);
                }

                for (int i = 0; i < baubles.Length; i++)
                {
                    float radius = 32;
                    // Next(3) returns 0, 1 or 2, so each bauble ends up with radius 12, 20 or 34.
                    switch (RandomMath.Random.Next(3))
                    {
                        case 0:
                            radius = 12;
                            break;
                        case 1:
                            radius = 20;
                            break;
                        case 2:
                            radius = 34;
                            break;
                    }

                    baubles[i] = new Bauble(radius);
                    packetWriter.Write(baubles[i].Radius);
                    // Variations cycle by index, so with 10 baubles and, for instance, 4
                    // variations they go 0,1,2,3,0,1,...
                    baubles[i].Variation = i % Bauble.Variations;
                    packetWriter.Write(baubles[i].Variation);
                    baubles[i].Initialize();
                    baubles[i].Position = CollisionManager.FindSpawnPoint(baubles[i], baubles[i].Radius * 1.4f);
                    packetWriter.Write(baubles[i].Position);
                    packetWriter.Write(baubles[i].Velocity);
                }

                // Sent reliably, since peers cannot start without it.
                networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.Reliable);
            }
        }
        
        /// <summary>
        /// Applies a WorldSetup packet. It must be called right after ProcessPackets has read the
        /// packet type, because it reads positions and bauble data from packetReader in the order
        /// GenerateWorld wrote them. It also resets result flags, empties power-up slots and
        /// creates a fresh set of bots.
        /// </summary>
        public void Initialize()
        {
            // Placeholder remaining time until updateTimer replaces it from the level timer. Any
            // value above zero keeps the host's time-out check from firing before the timer runs.
            WorldRules.secondsRemaining = 500;
            WorldRules.PlannedPathsAssigned = false;
            gameWon = false;
            winnerIndex = -1;
            gameLost = false;
            loserIndex = -1;
            gameExited = false;
            for (int i = 0; i < numberOfPowerUps; i++)
            {
                powerUps[i] = null;
            }
            // Every slot gets a new BotShip, so later loops over botShips may rely on non-null
            // entries once Initialize has run.
            botShips = null;
            botShips = new BotShip[WorldRules.totalBotShips];
            for (int i = 0; i < botShips.Length; i++)
            {
                botShips[i] = new BotShip(this, 1, 1, i);
            }
            

            // Reads all MaximumPlayers positions even for missing gamers, so the reader stays
            // aligned with the bauble section that follows.
            for (int i = 0; i < MaximumPlayers; i++)
            {
                Vector2 position = packetReader.ReadVector2();

                if (i < networkSession.AllGamers.Count)
                {
                    PlayerData playerData = networkSession.AllGamers[i].Tag as PlayerData;

                    if (playerData != null && playerData.Ship != null)
                    {
                        playerData.Ship.Position = position;
                        playerData.Ship.Score = 0;
                        playerData.Ship.Deaths = 0;
                        playerData.Ship.BaubleCount = 0;
                        playerData.Ship.Initialize();
                    }
                }
            }

            // On the peer that ran GenerateWorld the baubles already exist and are reused. The
            // radius is then read only to keep the reader aligned, and Variation, Position and
            // Velocity are still overwritten.
            for (int i = 0; i < baubles.Length; i++)
            {
                float radius = packetReader.ReadSingle();

                if (baubles[i] == null)
                {
                    baubles[i] = new Bauble(radius);
                }

                // The reads follow the written order: radius, variation, position, velocity.
                baubles[i].Variation = packetReader.ReadInt32();
                baubles[i].Position = packetReader.ReadVector2();
                baubles[i].Initialize();
                // Velocity is assigned after Initialize, so the received value is the last one
                // written.
                baubles[i].Velocity = packetReader.ReadVector2();
            }

            // Setting this last means a partly applied packet never looks initialised.
            initialized = true;
        }

        /// <summary>
        /// Advances both timers. With secondsAllowed 300 and 12.7 seconds elapsed, secondsRemaining
        /// becomes 300 - 12 = 288. The host treats exactly 0 as the time-out.
        /// </summary>
        public void updateTimer(GameTime gameTime)
        {
            levelTimer.Update(gameTime);
            WorldRules.secondsRemaining = WorldRules.secondsAllowed - (int)levelTimer.CurrentDuration;
            tauntTimer.Update(gameTime);
            tauntTime = tauntTimer.PercentComplete;
        }
        #endregion


        #region Update
        /// <summary>
        /// Per-frame step. Once the game is won it only empties the collision collection. Otherwise
        /// it reads packets when loading has finished and, while initialised and playing, it
        /// tallies scores, lets the host send outcome and spawn packets, updates pickups, bots and
        /// ships, sends status packets, and finally runs CollisionManager.Update.
        /// </summary>
        public void Update(float elapsedTime, bool paused)  //Gametime refreshes according to framerate (ie 151 fps returns A LOT of new gameTime propertys) , so need to do our own timing with elapsedTime.
        {
            // Per-frame counters of how many effects of each kind were fired. They are reset
            // before anything in this update can fire new ones.
            WorldRules.LaserVFXFiredThisFrame = 0;
            WorldRules.RocketVFXFiredThisFrame = 0;
            WorldRules.PowerUpVFXFiredThisFrame = 0;
            WorldRules.LaserExplosionVFXFiredThisFrame = 0;
            WorldRules.RocketExplosionVFXFiredThisFrame = 0;
            WorldRules.MineExplosionVFXFiredThisFrame = 0;
            WorldRules.SuperMineExplosionVFXFiredThisFrame = 0;
            WorldRules.FrameCounter++;

            // After a win, pending removals are applied first so the clear that follows leaves
            // nothing queued in the collection.
            if (GameWon == true)
            {
                CollisionManager.Collection.ApplyPendingRemovals();
                if (CollisionManager.Collection.Count > 0)
                {
                    CollisionManager.Collection.Clear();
                }
            }
            else
            {
                    // Delay Initialization.
                    if (loadProgress > 90)
                        ProcessPackets();


                    // Packets may arrive before the WorldSetup has been applied. Simulation waits
                    // until Initialize has run and the session is in the Playing state.
                    if (Initialized == true && networkSession != null && networkSession.SessionState == NetworkSessionState.Playing)
                    {
                        #region Process Network Session

                        // Starting at int.MinValue means the first ship seen always becomes the
                        // leader and clears highScorers. Example: scores 3, 5, 5 leave highScorers
                        // [1, 2] and highScorerIndex 1, because a tie does not replace the first
                        // index found.
                        int highScore = int.MinValue;
                        int highDeaths = int.MinValue;
                        int highScorerIndex = -1;

                        for (int i = 0; i < networkSession.AllGamers.Count; i++)
                        {
                            NetworkGamer gamer = networkSession.AllGamers[i];
                            PlayerData playerData = gamer.Tag as PlayerData;

                            if (playerData != null && playerData.Ship != null)
                            {
                                if (!playerData.Ship.IsLocal)
                                    playerData.Ship.ShipString = gamer.Gamertag;

                                int score = playerData.Ship.Score;
                                if (score == highScore)
                                {
                                    highScorers.Add(i);
                                }
                                else if (score > highScore)
                                {
                                    highScorers.Clear();
                                    highScorers.Add(i);
                                    highScore = score;
                                    highScorerIndex = i;
                                }


                                // Deaths are only tracked in Local sessions. Elsewhere highDeaths
                                // stays int.MinValue and the death limit can never trigger
                                // failure.
                                int deaths = playerData.Ship.Deaths;
                                if (deaths >= highDeaths && networkSession.SessionType == NetworkSessionType.Local)
                                {
                                    highDeaths = deaths;
                                }
                            }
                        }


                        #region Exchange Packets

                        // Only the host decides outcomes, respawns, power-ups, bots and bauble
                        // sync. Every peer then acts on the packets in ProcessPackets.
                        if (networkSession.IsHost)
                        {
                            LocalNetworkGamer localGamer = networkSession.Host as LocalNetworkGamer;

                            // Reaching the kill target sends GameWon with the leader's index. In
                            // Local sessions it also records achievements on the last mission and
                            // advances currentMissionIndex, stopping at the last entry of
                            // missionList.
                            if (highScore >= WorldRules.KillsRequired && eventRegistered == false)
                            {
                                if (networkSession.SessionType == NetworkSessionType.Local)
                                {
                                    eventRegistered = true;

                                    // Single Player Only
                                    if (WorldRules.maxMissionIndex == WorldRules.currentMissionIndex)
                                    {
                                        DalvaVo._achievementManager.RegisterEvent(AchievementType.Missions);
                                        DalvaVo._achievementManager.RegisterEvent(AchievementType.Rank);
                                        DalvaVo._achievementManager.RegisterEvent(AchievementType.Ships);
                                        DalvaVo._achievementManager.RegisterEvent(AchievementType.Arenas);
                                    }

                                    if (WorldRules.currentMissionIndex < WorldRules.missionList.Count-1)
                                        WorldRules.currentMissionIndex++;     //climb to next mission...
                                }
                                packetWriter.Write((int)PacketTypes.GameWon);
                                packetWriter.Write(highScorerIndex);

                                localGamer.SendData(packetWriter, SendDataOptions.Reliable);
                            }

                            // Too many deaths, or the timer reaching zero, sends MissionFailed
                            // followed by GameWon. Receivers therefore set both GameLost and
                            // GameWon, and GameWon is what stops the simulation in Update.
                            if ((highDeaths > WorldRules.maxDeaths || WorldRules.secondsRemaining == 0) && eventRegistered == false)
                            {
                                eventRegistered = true;

                                packetWriter.Write((int)PacketTypes.MissionFailed);
                                packetWriter.Write(0);
                                localGamer.SendData(packetWriter, SendDataOptions.Reliable);

                                packetWriter.Write((int)PacketTypes.GameWon);
                                packetWriter.Write(highScorerIndex);
                                localGamer.SendData(packetWriter, SendDataOptions.Reliable);
                            }

                            // A ShipSpawn is sent on every update while a ship is inactive with
                            // its respawn timer run out, until the packet comes back and SpawnShip
                            // reactivates it.
                            for (int i = 0; i < networkSession.AllGamers.Count; i++)
                            {
                                NetworkGamer gamer = networkSession.AllGamers[i];

                                PlayerData playerData = gamer.Tag as PlayerData;

                                if (playerData != null && playerData.Ship != null)
                                {
                                    // RespawnTimer reaches 0 through the countdown in the ship
                                    // update section, which clamps it there.
                                    if (playerData.Ship.Active == false && playerData.Ship.RespawnTimer <= 0)
                                    {
                                        packetWriter.Write((int)PacketTypes.ShipSpawn);
                                        packetWriter.Write(i);
                                        packetWriter.Write(CollisionManager.FindSpawnPoint(playerData.Ship, playerData.Ship.Radius * 2.5f));

                                        localGamer.SendData(packetWriter, SendDataOptions.Reliable);
                                    }
                                }
                            }

                            // The spawn timer only counts down while at least one power-up slot is
                            // null.
                            bool doPowerupSpawn = false;
                            for (int i = 0; i < numberOfPowerUps; i++)
                            {
                                if (powerUps[i] == null)
                                    doPowerupSpawn = true;
                            }
                            if (doPowerupSpawn == true)
                            {
                                powerUpTimer -= elapsedTime;
                                if (powerUpTimer < 0)
                                {
                                    packetWriter.Write((int)PacketTypes.PowerUpSpawn);
                                    // Next(11) yields 0 to 10, which covers every PowerupIndex
                                    // value. Key 0, SingleLaser, has no case in SpawnPowerup, so
                                    // that roll spawns nothing.
                                    int powerupType = RandomMath.Random.Next(11);
                                    packetWriter.Write(powerupType);
                                    packetWriter.Write(CollisionManager.FindSpawnPoint(null, 30));
                                    localGamer.SendData(packetWriter, SendDataOptions.Reliable);
                                    powerUpTimer = maximumPowerUpTimer;
                                }
                            }

                            // Counts a slot as free when it is null or its bot reports Spawnable.
                            bool doBotShipSpawn = false;
                            for (int i = 0; i < botShips.Length; i++)
                            {
                                if (botShips[i] == null || botShips[i].Spawnable == true)
                                    doBotShipSpawn = true;
                            }
                            if (doBotShipSpawn == true)
                            {
                                botShipTimer -= elapsedTime;
                                if (botShipTimer < 0)
                                {
                                    packetWriter.Write((int)PacketTypes.BotShipSpawn);
                                    // If the random colour equals the local ship's colour, the
                                    // next colour is used, wrapping to 0 after the last. For
                                    // example, with 8 colours a roll of 7 that matches becomes 0.
                                    int shipIndex = RandomMath.Random.Next(Ship.ShipColors.Length);
                                    if (Ship.ShipColors[shipIndex] == localShips[0].Color)
                                    {
                                        shipIndex = (shipIndex + 1) % Ship.ShipColors.Length;
                                    }
                                    packetWriter.Write(shipIndex);
                                    packetWriter.Write(CollisionManager.FindSpawnPoint(null, 30));
                                    localGamer.SendData(packetWriter, SendDataOptions.Reliable);
                                    botShipTimer = maximumBotShipTimer;
                                }
                            }

                            // Bauble positions and velocities go out as pairs of half-precision
                            // floats packed into a uint each. Between 1024 and 2048 the step is 1
                            // unit, so an x of 1500.3 arrives as 1500.
                            if (updatesSinceWorldDataSend >= updatesBetweenWorldDataSend)
                            {
                                packetWriter.Write((int)PacketTypes.WorldData);
                                for (int i = 0; i < baubles.Length; i++)
                                {
                                    HalfVector2 pos = new HalfVector2(baubles[i].Position);
                                    packetWriter.Write(pos.PackedValue);

                                    HalfVector2 vel = new HalfVector2(baubles[i].Velocity);
                                    packetWriter.Write(vel.PackedValue);
                                }
                                // InOrder delivery can drop packets. A lost one is simply replaced
                                // by the next sync 31 updates later.
                                localGamer.SendData(packetWriter, SendDataOptions.InOrder);
                                updatesSinceWorldDataSend = 0;
                            }
                            else
                            {
                                updatesSinceWorldDataSend++;
                            }
                        }

                        #endregion
                        #region Update Pickups
                        // The foreach over GameplayObject needs every bauble to be non-null, which
                        // GenerateWorld or Initialize guarantee.
                        foreach (GameplayObject bauble in baubles)
                        {
                            if (bauble.Active == true)
                            {
                                bauble.Update(elapsedTime);
                            }
                        }

                        for (int i = 0; i < numberOfPowerUps; i++)
                        {
                            if (powerUps[i] != null)
                            {
                                if (powerUps[i].Active == true)
                                {
                                    powerUps[i].Update(elapsedTime);
                                }
                                else
                                {
                                    // Clearing an inactive power-up's slot is what makes room for
                                    // the next spawn, both for the host's timer check and for
                                    // SpawnPowerup.
                                    powerUps[i] = null;
                                }
                            }
                        }
                        #endregion
                        #region Update Bot Ships
                        // Bots take input from their own logic, given the local ship's position,
                        // then update. A bot whose Life drops below zero dies locally, credited to
                        // whatever last damaged it.
                        for (int i = 0; i < botShips.Length; i++)
                        {
                            if (botShips[i] != null)
                            {
                                if (botShips[i].Active == true)
                                {

                                    bool GCflag = false;
                                    long beforeGCMemory = GC.GetTotalMemory(false);

                                    botShips[i].CaptureInput(elapsedTime, LocalShipPosition);

                                    long afterGCMemory = GC.GetTotalMemory(false);

                                    long difference = afterGCMemory - beforeGCMemory;
                                    if (difference > 0)
                                        GCflag = true;

                                    botShips[i].Update(elapsedTime);

                                    if (botShips[i].Life < 0)
                                        botShips[i].Die(botShips[i].LastDamagedBy, false);
                                }
                            }
                        }
                        #endregion

                        // While paused, no input packet is sent. Ships still update with whatever
                        // ShipInput they last received.
                        if (paused == false)
                        {
                            ProcessLocalPlayerInput();
                        }
                        #region Update Ships
                        // Each gamer's ship is driven from its PlayerData. Only the local gamer's
                        // branch updates the shared effect pools, so with one local gamer they
                        // advance once per update.
                        foreach (NetworkGamer gamer in networkSession.AllGamers)
                        {
                            PlayerData playerData = gamer.Tag as PlayerData;

                            if (playerData != null && playerData.Ship != null)
                            {
                                if (gamer.IsLocal == true)
                                {
                                    playerData.Ship.UpdateFXALL(elapsedTime);
                                    playerData.Ship.IsLocal = true;

                                    for (int i = 0; i < WorldRules.LaserVFX.Length; i++)
                                    {
                                        WorldRules.LaserVFX[i].Update(elapsedTime);
                                    }

                                    for (int i = 0; i < WorldRules.RocketVFX.Length; i++)
                                    {
                                        WorldRules.RocketVFX[i].Update(elapsedTime);
                                    }

                                    for (int i = 0; i < WorldRules.PowerUpVFX.Length; i++)
                                    {
                                        WorldRules.PowerUpVFX[i].Update(elapsedTime);
                                    }

                                    for (int i = 0; i < WorldRules.LaserExplosionVFX.Length; i++)
                                    {
                                        WorldRules.LaserExplosionVFX[i].Update(elapsedTime);
                                    }

                                    for (int i = 0; i < WorldRules.RocketExplosionVFX.Length; i++)
                                    {
                                        WorldRules.RocketExplosionVFX[i].Update(elapsedTime);
                                    }

                                    for (int i = 0; i < WorldRules.MineExplosionVFX.Length; i++)
                                    {
                                        WorldRules.MineExplosionVFX[i].Update(elapsedTime);
                                    }

                                    for (int i = 0; i < WorldRules.SuperMineExplosionVFX.Length; i++)
                                    {
                                        WorldRules.SuperMineExplosionVFX[i].Update(elapsedTime);
                                    }

                                }

                                // An active local ship publishes its position, stores itself in
                                // localShips[0], and sets the local player colour. A ship that has
                                // dropped below zero life only reports its death here, and Die
                                // runs when the ShipDeath packet comes back to KillShip.
                                if (playerData.Ship.Active == true)
                                {
                                    playerData.Ship.Update(elapsedTime);

                                    if (gamer.IsLocal == true)
                                    {
                                        LocalShipPosition = playerData.Ship.Position;
                                        localShips[0] = playerData.Ship;

                                        WorldRules.localPlayerColor = localShips[0].Color;
                                        if (playerData.Ship.Life < 0)
                                            SendLocalShipDeath();
                                    }
                                }
                                else if (playerData.Ship.RespawnTimer > 0)
                                {
                                    // Counts the respawn delay down and clamps it at 0, which is
                                    // the value the host waits for before sending ShipSpawn.
                                    playerData.Ship.RespawnTimer -= elapsedTime;
                                    if (playerData.Ship.RespawnTimer < 0)
                                    {
                                        playerData.Ship.RespawnTimer = 0;
                                    }
                                }
                            }
                        }
                        #endregion

                        // Checks first, then increments, so a status packet goes out on one update
                        // in every (updatesBetweenStatusPackets + 1).
                        if (updatesSinceStatusPacket >= updatesBetweenStatusPackets)
                        {
                            updatesSinceStatusPacket = 0;
                            SendLocalShipData();
                        }
                        else
                        {
                            updatesSinceStatusPacket++;
                        }


                        #endregion


                        #region Update Collision
                        // check for collisions
                        CollisionManager.Update(elapsedTime);
                        #endregion
                    }
            }
        }
        #endregion



        /// <summary>
        /// Line of sight between the centres of two objects.
        /// </summary>
        public bool IsInLineOfSight(GameplayObject a, GameplayObject b)
        {
            return IsInLineOfSight(a.Position, b.Position);
        }

        /// <summary>
        /// Returns false as soon as the segment from a to b crosses any bauble circle, any bot
        /// circle or any barrier rectangle. Bots are tested even when inactive, and one result
        /// struct is reused for every test.
        /// </summary>
        public bool IsInLineOfSight(Vector2 a, Vector2 b)
        {
            CollisionMath.CircleLineCollisionResult circleResult = new CollisionMath.CircleLineCollisionResult();
            
            foreach (GameplayObject gpo in baubles)
            {
                if (CollisionMath.CircleLineCollide(gpo.Position, gpo.Radius, a, b, ref circleResult))
                    return false;
            }

            foreach (GameplayObject gpo in botShips)
            {
                if (CollisionMath.CircleLineCollide(gpo.Position, gpo.Radius, a, b, ref circleResult))
                    return false;
            }

            foreach (Rectangle barrier in CollisionManager.Barriers)
            {
                if (CollisionMath.RectangleLineCollide(barrier, a, b, ref circleResult))
                    return false;
            }


            return true;
        }


        #region Handle Input

        /// <summary>
        /// Reads input from the local computer and sends it out over the network.
        /// We tag our ShipInput packets to let the recieving computers know which
        /// player this input belongs to.
        /// </summary>
        void ProcessLocalPlayerInput()
        {
            // ShipInput.Serialize must write the ShipInput type tag itself, because nothing is
            // written before it here and ProcessPackets reads a type from every packet.
            if (networkSession != null && networkSession.LocalGamers.Count > 0)
            {
                // Gamepad and keyboard are read for WorldRules.controllingPlayer, not for the
                // gamer index.
                ShipInput input = new ShipInput(GamePad.GetState(WorldRules.controllingPlayer), Keyboard.GetState(WorldRules.controllingPlayer));
                input.Serialize(packetWriter);
                networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.InOrder);
            }
        }

        /// <summary>
        /// Sends the first local gamer's ship state in compact form: half-precision position,
        /// velocity, rotation, life, shield and bauble count, with score and deaths as single
        /// bytes. UpdateShipData reads the same fields in the same order and widths.
        /// </summary>
        void SendLocalShipData()
        {
            if (networkSession != null && networkSession.LocalGamers.Count > 0)
            {
                PlayerData playerData = networkSession.LocalGamers[0].Tag as PlayerData;

                if (playerData != null && playerData.Ship != null)
                {
                    packetWriter.Write((int)PacketTypes.ShipData);

                    HalfVector2 pos = new HalfVector2(playerData.Ship.Position);
                    packetWriter.Write(pos.PackedValue);

                    HalfVector2 vel = new HalfVector2(playerData.Ship.Velocity);
                    packetWriter.Write(vel.PackedValue);

                    HalfSingle rotation = new HalfSingle(playerData.Ship.Rotation);
                    packetWriter.Write(rotation.PackedValue);

                    HalfSingle life = new HalfSingle(playerData.Ship.Life);
                    packetWriter.Write(life.PackedValue);

                    HalfSingle shield = new HalfSingle(playerData.Ship.Shield);
                    packetWriter.Write(shield.PackedValue);

                    // A byte holds 0 to 255, so scores or deaths above that wrap. For example, 300
                    // arrives as 44.
                    packetWriter.Write((byte)playerData.Ship.Score);
                    packetWriter.Write((byte)playerData.Ship.Deaths);

                    HalfSingle baubleCount = new HalfSingle(playerData.Ship.BaubleCount);
                    packetWriter.Write(baubleCount.PackedValue);

                    // Sent InOrder, so a lost status packet is replaced by the next one.
                    networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.InOrder);
                }
            }
        }

        /// <summary>
        /// Announces the local ship's death together with the AllGamers index of the ship that last
        /// damaged it. Self-damage, and damage from anything that is not a player ship, send -1.
        /// </summary>
        void SendLocalShipDeath()
        {
            if (networkSession != null && networkSession.LocalGamers.Count > 0)
            {
                LocalNetworkGamer localGamer = networkSession.LocalGamers[0];

                PlayerData playerData = localGamer.Tag as PlayerData;

                if (playerData != null && playerData.Ship != null)
                {
                    packetWriter.Write((int)PacketTypes.ShipDeath);

                    // Find the network gamer who killed the ship
                    int NetworkGamerIndex = -1;
                    Ship damager = playerData.Ship.LastDamagedBy as Ship;
                    if (damager != null && damager != playerData.Ship)
                    {
                        for (int i = 0; i < networkSession.AllGamers.Count; i++)
                        {
                            PlayerData enemyPlayerData = networkSession.AllGamers[i].Tag as PlayerData;
                            if (enemyPlayerData != null && enemyPlayerData.Ship != null && enemyPlayerData.Ship == damager)
                            {
                                NetworkGamerIndex = i;
                                break;
                            }
                        }
                    }
                    packetWriter.Write(NetworkGamerIndex);

                    localGamer.SendData(packetWriter, SendDataOptions.Reliable);
                }
            }
        }

        /// <summary>
        /// Drains every waiting packet for the first local gamer and dispatches on its leading type
        /// Int32. Each handler consumes the rest of the packet from packetReader.
        /// </summary>
        void ProcessPackets()
        {
            if (networkSession != null && networkSession.LocalGamers.Count > 0)
            {
                while (networkSession.LocalGamers[0].IsDataAvailable)
                {
                    NetworkGamer sender;
                    networkSession.LocalGamers[0].ReceiveData(packetReader, out sender);

                    PacketTypes type = (PacketTypes)packetReader.ReadInt32();
                    switch (type)
                    {
                        case PacketTypes.PlayerData:
                            UpdatePlayerData(sender);
                            break;

                        // Only the first WorldSetup is applied, and any later one is ignored while
                        // the world is initialised.
                        case PacketTypes.WorldSetup:
                            if (Initialized == false)
                            {
                                Initialize();
                            }
                            break;

                        case PacketTypes.ShipData:
                            // A peer's own ShipData is skipped, since its local ship already holds
                            // those values.
                            if (sender != null && sender.IsLocal == false)
                            {
                                UpdateShipData(sender);
                            }
                            break;


                        case PacketTypes.WorldData:
                            // The host owns the baubles, so only clients take positions from
                            // WorldData, and only after Initialize has created them.
                            if (networkSession.IsHost == false && Initialized == true)
                            {
                                UpdateWorldData();
                            }
                            break;
                        // Input packets are stored on the sender's ship, including this peer's own
                        // input when it comes back.
                        case PacketTypes.ShipInput:
                            if (sender != null)
                            {
                                PlayerData playerData = sender.Tag as PlayerData;

                                if (playerData != null && playerData.Ship != null)
                                {
                                    playerData.Ship.ShipInput = new ShipInput(packetReader);
                                }
                            }
                            break;
                        case PacketTypes.ShipSpawn:
                            SpawnShip();
                            break;
                        case PacketTypes.PowerUpSpawn:
                            SpawnPowerup();
                            break;
                        case PacketTypes.BotShipSpawn:
                            SpawnBotShip();
                            break;
                        case PacketTypes.ShipDeath:
                            KillShip(sender);
                            break;
                        // Any peer receiving GameWon marks the game over and records the winner.
                        // Only the host, still playing, ends the session.
                        case PacketTypes.GameWon:
                            GameWon = true;
                            WorldRules.graphicZoomCounter = 0;
                            winnerIndex = packetReader.ReadInt32();
                            if (networkSession.IsHost == true && networkSession.SessionState == NetworkSessionState.Playing)
                            {
                                networkSession.EndGame();
                            }
                            break;

                        // Mirrors GameWon for failure. The host's failure path sends both packets,
                        // so receivers set both flags.
                        case PacketTypes.MissionFailed:
                            GameLost = true;
                            WorldRules.graphicZoomCounter = 0;
                            loserIndex = packetReader.ReadInt32();
                            if (networkSession.IsHost == true && networkSession.SessionState == NetworkSessionState.Playing)
                            {
                                networkSession.EndGame();
                            }
                            break;
                        // Sets the play field and, outside training, the time limit. A change of
                        // play field sets GameWon so this world stops simulating, and the level
                        // timer restarts with the current secondsAllowed in either case.
                        case PacketTypes.PlayField:
                            WorldRules.currentPlayField = packetReader.ReadInt32();

                            // dont't mess with time in training mode
                            if (WorldRules.currentEngagement != EngagementType.Training)
                                WorldRules.secondsAllowed = packetReader.ReadInt32();

                            if (WorldRules.oldPlayField != WorldRules.currentPlayField)
                            {
                                WorldRules.oldPlayField = WorldRules.currentPlayField;
                                GameWon = true;
                            }
                            levelTimer.Start(WorldRules.secondsAllowed);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the gamer index, then the spawn position. A taunt may play for a local respawn.
        /// The position is read only when the index is valid and the gamer has a ship.
        /// </summary>
        void SpawnShip()
        {
            int NetworkGamerIndex = packetReader.ReadInt32();
            
            if (NetworkGamerIndex >= 0 && NetworkGamerIndex < networkSession.AllGamers.Count)
            {
                NetworkGamer gamer = networkSession.AllGamers[NetworkGamerIndex];

                if (networkSession.AllGamers[NetworkGamerIndex].IsLocal == true)
                {
                    // Next(30) gives 0 to 29, and 9 of those values exceed 20, so a local respawn
                    // plays a taunt about 30% of the time.
                    if (RandomMath.Random.Next(updatesBetweenWorldDataSend) > 20)
                    {
                        tauntTime = AudioManager.PlayRandomTaunt();
                        tauntTimer.Start(tauntTime);
                    }
                }

                PlayerData playerData = gamer.Tag as PlayerData;
                if (playerData != null && playerData.Ship != null)
                {
                    playerData.Ship.Position = packetReader.ReadVector2();
                    playerData.Ship.Initialize();
                }
            }
        }

        /// <summary>
        /// Reads the colour index and places a bot in the last free slot. The position is read only
        /// when a slot was found.
        /// </summary>
        void SpawnBotShip()
        {
            int shipIndex = packetReader.ReadInt32();

            bool botShipAvailable = false;
            int botShipIndex = -1;
            // The loop does not break, so the highest free index wins.
            for (int i = 0; i < botShips.Length; i++)
            {
                if (botShips[i] == null || botShips[i].Spawnable == true)
                {
                    botShipAvailable = true;
                    botShipIndex = i;
                }
            }

            if (botShipAvailable == true && botShipIndex != -1 && shipIndex >= 0)
            {
                // The same received index picks the colour, modulo the colour count, and a second
                // property modulo 7. For example, index 9 with 8 colours gives colour 1 and
                // property 2.
                botShips[botShipIndex].SetProperties(shipIndex % Ship.ShipColors.Length, (shipIndex % 7));
                botShips[botShipIndex].Position = packetReader.ReadVector2();
                botShips[botShipIndex].Initialize();
            }
        }

        /// <summary>
        /// Reads the power-up key and, for the last free slot, creates the matching power-up, then
        /// reads its position and initialises it. An unmatched key leaves the slot null and the
        /// position unread.
        /// </summary>
        void SpawnPowerup()
        {
            int PowerKey = packetReader.ReadInt32();

            bool powerupAvailable = false;
            int index = -1;
            for (int i = 0; i < numberOfPowerUps; i++)
            {
                if (powerUps[i] == null)
                {
                    powerupAvailable = true;
                    index = i;
                }
            }

            // The key is cast to PowerupIndex, so the host's random range and this enum must
            // agree.
            if (powerupAvailable == true && index != -1)
            {
                switch ((PowerupIndex)PowerKey)
                {
                    case PowerupIndex.DoubleLaser:
                        powerUps[index] = new DoubleLaserPowerUp();
                        break;

                    case PowerupIndex.TripleLaser:
                        powerUps[index] = new TripleLaserPowerUp();
                        break;

                    case PowerupIndex.Rocket:
                        powerUps[index] = new RocketPowerUp();
                        break;

                    case PowerupIndex.Ghost:
                        powerUps[index] = new GhostPowerUp();
                        break;

                    case PowerupIndex.TwoWayLaser:
                        powerUps[index] = new TwoWayLaserPowerUp();
                        break;

                    case PowerupIndex.ThreeWayLaser:
                        powerUps[index] = new ThreeWayLaserPowerUp();
                        break;

                    case PowerupIndex.TurboBoost:
                        powerUps[index] = new TurboBoostPowerUp();
                        break;

                    case PowerupIndex.X2:
                        powerUps[index] = new X2PowerUp();
                        break;

                    case PowerupIndex.MaxPower:
                        powerUps[index] = new MaxEnergyPowerUp();
                        break;

                    case PowerupIndex.HealthRestore:
                        powerUps[index] = new HealthRestorePowerUp();
                        break;
                }
            }

            // No free slot means the remaining position bytes are not read. That does no harm,
            // since the next packet replaces the reader's contents.
            if (index == -1)
                return;
            else if (powerUps[index] != null)
            {
                powerUps[index].Position = packetReader.ReadVector2();
                powerUps[index].Initialize();
            }
        }

        /// <summary>
        /// Kills the sender's ship, if it is still active, crediting the gamer whose index the
        /// packet carries. Repeated death packets for a ship that is already inactive are ignored.
        /// </summary>
        void KillShip(NetworkGamer sender)
        {
            if (sender != null)
            {
                // Find the ship that sent us this message...
                PlayerData playerData = sender.Tag as PlayerData;

                // ...and find the ship that killed it.
                if (playerData != null && playerData.Ship != null)
                {
                    if (playerData.Ship.Active == true)
                    {
                        GameplayObject enemy = null;

                        // An index of -1 or out of range leaves enemy null, so the death is
                        // credited to no one.
                        int index = packetReader.ReadInt32();

                        if (index >= 0 && index < networkSession.AllGamers.Count)
                        {
                            PlayerData enemyPlayerData = networkSession.AllGamers[index].Tag as PlayerData;
                            enemy = (enemyPlayerData != null) ? enemyPlayerData.Ship : null;
                        }
                        playerData.Ship.Die(enemy, false);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the sender's PlayerData from the packet, then resolves colour clashes: any local
        /// gamer whose colour is not unique moves to the next or previous unique colour and
        /// broadcasts its new PlayerData.
        /// </summary>
        void UpdatePlayerData(NetworkGamer sender)
        {
            if (networkSession != null && networkSession.LocalGamers.Count > 0 && sender != null)
            {
                PlayerData playerData = sender.Tag as PlayerData;

                if (playerData != null)
                {
                    playerData.Deserialize(packetReader);

                    foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                    {
                        PlayerData localPlayerData = gamer.Tag as PlayerData;
                        if (localPlayerData != null)
                        {
                            if (BotShip.HasUniqueColorIndex(gamer, networkSession) == false)
                            {
                                // Next(50) gives 0 to 49, and values 26 to 49 pick the next
                                // colour, so the choice is 48% next and 52% previous.
                                if (RandomMath.Random.Next(50) > 25)
                                    localPlayerData.ShipColor = BotShip.GetNextUniqueColorIndex(localPlayerData.ShipColor, networkSession);
                                else
                                    localPlayerData.ShipColor = BotShip.GetPreviousUniqueColorIndex(localPlayerData.ShipColor, networkSession);

                                // The update is sent through the first local gamer even when the
                                // loop is on another local gamer.
                                packetWriter.Write((int)PacketTypes.PlayerData);
                                localPlayerData.Serialize(packetWriter);
                                networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.Reliable);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of SendLocalShipData. It unpacks each half-precision field, and the two bytes,
        /// in the order they were written, straight onto the sender's ship.
        /// </summary>
        void UpdateShipData(NetworkGamer sender)
        {
            if (sender != null)
            {
                PlayerData playerData = sender.Tag as PlayerData;

                if (playerData != null && playerData.Ship != null)
                {
                    HalfVector2 pos = new HalfVector2();
                    pos.PackedValue = packetReader.ReadUInt32();
                    playerData.Ship.Position = pos.ToVector2();

                    HalfVector2 vel = new HalfVector2();
                    vel.PackedValue = packetReader.ReadUInt32();
                    playerData.Ship.Velocity = vel.ToVector2();

                    HalfSingle rotation = new HalfSingle();
                    rotation.PackedValue = packetReader.ReadUInt16();
                    playerData.Ship.Rotation = rotation.ToSingle();

                    HalfSingle life = new HalfSingle();
                    life.PackedValue = packetReader.ReadUInt16();
                    playerData.Ship.Life = life.ToSingle();

                    HalfSingle shield = new HalfSingle();
                    shield.PackedValue = packetReader.ReadUInt16();
                    playerData.Ship.Shield = shield.ToSingle();

                    // The bytes arrive as 0 to 255 and become the score and death counts.
                    playerData.Ship.Score = packetReader.ReadByte();
                    playerData.Ship.Deaths = packetReader.ReadByte();

                    HalfSingle baubleCount = new HalfSingle();
                    baubleCount.PackedValue = packetReader.ReadUInt16();
                    playerData.Ship.BaubleCount = baubleCount.ToSingle();
                }
            }
        }

        /// <summary>
        /// Inverse of the host's WorldData block. It reads two packed uints per bauble, in array
        /// order, for all ten baubles.
        /// </summary>
        void UpdateWorldData()
        {
            if (packetReader == null)
            {
                throw new ArgumentNullException("packetReader");
            }
            for (int i = 0; i < baubles.Length; i++)
            {
                HalfVector2 pos = new HalfVector2();
                pos.PackedValue = packetReader.ReadUInt32();
                baubles[i].Position = pos.ToVector2();

                HalfVector2 vel = new HalfVector2();
                vel.PackedValue = packetReader.ReadUInt32();
                baubles[i].Velocity = vel.ToVector2();
            }
        }
        #endregion


        #region Draw

        /// <summary>
        /// Numeric values are what travel in PowerUpSpawn. SingleLaser is 0 and MaxPower is 10,
        /// matching the host's Next(11) range.
        /// </summary>
        public enum PowerupIndex
        {
            SingleLaser,
            TwoWayLaser,
            ThreeWayLaser,
            DoubleLaser,
            TripleLaser,
            Rocket,
            Ghost,
            TurboBoost,
            HealthRestore,
            X2,
            MaxPower
        }

        /// <summary>
        /// Draws the arena with one camera matrix: the map's back layers, baubles, power-ups in
        /// bubbles, bots and ships, then world particle effects, then player projectiles blended
        /// additively, then the map's front layer. It also publishes the camera matrix for the
        /// effect renderer.
        /// </summary>
        public void Draw(float elapsedTime, Vector2 center)
        {

            // Overview mode shows the map from its origin at 0.2 zoom, so the view covers five
            // times the viewport in each direction.
            if (WorldRules.OverviewEnabled == true)
            {
                center = new Vector2(0, 0);
                cameraZoom = .2f;
            }
            else
                cameraZoom = 1f;
            
            LocalScreenPosition = center;

            // Translation comes before scale, so center becomes the screen's top-left corner
            // rather than its middle. Jiggle shifts both axes by the same amount, and the offset
            // is truncated to whole pixels.
            Matrix cameraTransform = Matrix.CreateTranslation(-(int)(center.X + cameraJiggle), -(int)(center.Y + cameraJiggle), 0f) * Matrix.CreateScale(new Vector3(cameraZoom, cameraZoom, 1f));
            
            // RenderWorldEffects renders with this stored matrix, so it must run after it is set.
            WorldRules.globalCameraTransform = cameraTransform;

            #region Draw Background

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, cameraTransform);

            // Layer visibility chooses what map.Draw paints. This pass shows only the background
            // layers, and the visible area is the viewport divided by the zoom; for example, 1280
            // wide at 0.2 zoom covers 6400 pixels.
            map.GetLayer("Pickups").Visible = false;
            map.GetLayer("BehindDressing").Visible = true;
            map.GetLayer("InFront").Visible = false;
            map.GetLayer("Collision").Visible = false;
            map.GetLayer("Behind").Visible = true;

            //background
            map.Draw(spriteBatch, new Rectangle((int)center.X, (int)center.Y, (int)(spriteBatch.GraphicsDevice.Viewport.Width / cameraZoom), (int)(spriteBatch.GraphicsDevice.Viewport.Height / cameraZoom)));
            #endregion

            #region Draw Baubles
            foreach (GameplayObject bauble in baubles)
            {
                //Only draw the pickup if it is active
                if (bauble.Active == true)
                {
                    bauble.Draw(elapsedTime, spriteBatch);
                }
            }
            #endregion

            #region Draw Powerups
            for (int i = 0; i < numberOfPowerUps; i++)
            {
                //Only draw the pickup if it is active
                if (powerUps[i] != null && powerUps[i].Active == true)
                {
                    powerUps[i].Draw(elapsedTime, spriteBatch);
                    // The bubble is drawn centred on the power-up at 0.6 scale and 89% opacity,
                    // over the power-up's own sprite.
                    Rectangle bubbleRect = new Rectangle(0, 0, bubbleTexture.Width, bubbleTexture.Height);
                    spriteBatch.Draw(
                    bubbleTexture,
                    powerUps[i].Position,
                    bubbleRect,
                    Color.White * .89f,
                    0.0f,
                    new Vector2((float)bubbleTexture.Width / 2, (float)bubbleTexture.Height/ 2),
                    0.6f,
                    SpriteEffects.None,
                    0);
                }
            }
            #endregion

            #region Draw Bot Ships
            // Bots draw their projectiles in the same non-premultiplied batch, unlike player
            // projectiles, which get the additive pass.
            for (int i = 0; i < botShips.Length; i++)
            {
                if (botShips[i] != null && botShips[i].Active == true)
                {
                    botShips[i].Draw(elapsedTime, spriteBatch);
                    botShips[i].DrawProjectiles(elapsedTime, spriteBatch);
                }
            }
            #endregion


            #region Draw Ships
            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                PlayerData playerData = gamer.Tag as PlayerData;

                if (playerData != null && playerData.Ship != null && playerData.Ship.Active == true)
                {
                    playerData.Ship.Draw(elapsedTime, spriteBatch);
                }
            }
            #endregion

            #region Draw In Front
            // Layers are switched to InFront only before this batch ends, ready for the second
            // map.Draw in the overlay pass.
            map.GetLayer("Pickups").Visible = false;
            map.GetLayer("BehindDressing").Visible = false;
            map.GetLayer("InFront").Visible = true;
            map.GetLayer("Behind").Visible = false;

            spriteBatch.End();
            #endregion

            // Effects are rendered between sprite batches so they are not interleaved with the
            // open batch.
            RenderWorldEffects(elapsedTime);

            #region Draw Projectiles
            // Player projectiles use additive blending and back-to-front sorting.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.Additive, null, null, null, null, cameraTransform);
            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                PlayerData playerData = gamer.Tag as PlayerData;

                if (playerData != null && playerData.Ship != null && playerData.Ship.Active == true)
                {
                    playerData.Ship.DrawProjectiles(elapsedTime, spriteBatch);
                }
            }
            spriteBatch.End();
            #endregion

            #region Draw Overlay


            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, cameraTransform);

            // Same view rectangle as the background pass, but only the InFront layer is visible
            // now, so it covers ships and effects.
            map.Draw(spriteBatch, new Rectangle((int)center.X, (int)center.Y, (int)(spriteBatch.GraphicsDevice.Viewport.Width / cameraZoom), (int)(spriteBatch.GraphicsDevice.Viewport.Height / cameraZoom)));


            // Debug toggles for drawing barrier rectangles, free-space rectangles or navigation
            // boundaries.
            bool showBarriers = false;
            bool showFreeSpace = false;
            bool showNavigationMesh = false;

            if (showBarriers)
            {
                for (int i = 0; i < CollisionManager.Barriers.Count; i++)
                {
                    spriteBatch.Draw(collisionRectTexture, new Rectangle(CollisionManager.Barriers[i].X,
                                                                        CollisionManager.Barriers[i].Y,
                                                                        CollisionManager.Barriers[i].Width,
                                                                        CollisionManager.Barriers[i].Height),
                                                                        Color.White * .5f);
                }
            }

            if (showFreeSpace)
            {
                for (int i = 0; i < CollisionManager.FreeSpaceRectangles.Count; i++)
                {
                    spriteBatch.Draw(collisionRectTexture, new Rectangle(CollisionManager.FreeSpaceRectangles[i].X,
                                                                        CollisionManager.FreeSpaceRectangles[i].Y,
                                                                        CollisionManager.FreeSpaceRectangles[i].Width,
                                                                        CollisionManager.FreeSpaceRectangles[i].Height),
                                                                        Color.Yellow * .5f);
                }
            }

            if (showNavigationMesh)
            {
                for (int i = 0; i < CollisionManager.FreeSpaceRectangles.Count; i++)
                {
                    navigationMesh.DrawNodeBoundaries(spriteBatch, blankTexture, playerFont);
                }
            }

            spriteBatch.End();


            #endregion

        }

        /// <summary>
        /// Renders each player ship's effects, then every pooled effect in WorldRules through
        /// levelFXRenderer with the camera matrix stored by Draw, then each bot's effects. Every
        /// botShips slot must hold a bot, as Initialize ensures.
        /// </summary>
        public void RenderWorldEffects(float elapsedTime)
        {
            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                PlayerData playerData = gamer.Tag as PlayerData;

                if (playerData != null && playerData.Ship != null)
                {
                    playerData.Ship.RenderFX(elapsedTime);
                }
            }

            for (int i = 0; i < WorldRules.LaserVFX.Length; i++)
            {
                levelFXRenderer.RenderEffect(WorldRules.LaserVFX[i], ref WorldRules.globalCameraTransform);
            }

            for (int i = 0; i < WorldRules.RocketVFX.Length; i++)
            {
                levelFXRenderer.RenderEffect(WorldRules.RocketVFX[i], ref WorldRules.globalCameraTransform);
            }

            for (int i = 0; i < WorldRules.LaserExplosionVFX.Length; i++)
            {
                levelFXRenderer.RenderEffect(WorldRules.LaserExplosionVFX[i], ref WorldRules.globalCameraTransform);
            }

            for (int i = 0; i < WorldRules.RocketExplosionVFX.Length; i++)
            {
                levelFXRenderer.RenderEffect(WorldRules.RocketExplosionVFX[i], ref WorldRules.globalCameraTransform);
            }

            for (int i = 0; i < WorldRules.MineExplosionVFX.Length; i++)
            {
                levelFXRenderer.RenderEffect(WorldRules.MineExplosionVFX[i], ref WorldRules.globalCameraTransform);
            }

            for (int i = 0; i < WorldRules.SuperMineExplosionVFX.Length; i++)
            {
                levelFXRenderer.RenderEffect(WorldRules.SuperMineExplosionVFX[i], ref WorldRules.globalCameraTransform);
            }

            for (int i = 0; i < WorldRules.PowerUpVFX.Length; i++)
            {
                levelFXRenderer.RenderEffect(WorldRules.PowerUpVFX[i], ref WorldRules.globalCameraTransform);
            }

            for (int i = 0; i < botShips.Length; i++)
            {
                botShips[i].RenderFX(elapsedTime);
            }


        }

        /// <summary>
        /// Draws one gamer's label and HUD at a screen position. In the lobby it draws name, voice
        /// icon, load bar, ship preview and either a ready mark or stat bars. In game it draws the
        /// name or a respawn bar, score, shield bar, bauble icons and overlay. Positions with Y
        /// above 500 put offsets on the other side and flip the overlays.
        /// </summary>
        public void DrawPlayerData(float totalTime, NetworkGamer networkGamer, Vector2 position, SpriteBatch spriteBatch, bool lobby, bool switchText)
        {
            if (networkGamer == null)
            {
                throw new ArgumentNullException("networkGamer");
            }
            if (spriteBatch == null)
            {
                throw new ArgumentNullException("spriteBatch");
            }

            PlayerData playerData = networkGamer.Tag as PlayerData;

            if (playerData == null)
            {
                return;
            }

            // Scale is sinusoidal while local player is in lobby
            float scale = 0.55f;
            if (networkGamer.IsLocal)
            {
                // Pulses the local player's label between 0.50 and 0.58 scale, one cycle every
                // 2π/4, about 1.57 seconds of totalTime.
                scale = .50f + (.04f * (1 + (float)Math.Sin(totalTime * 4)));
            }

            // Gamertag differs from ShipColor name
            string name = networkGamer.Gamertag;
            // The lobby enlarges the label by 1.3 and can show the team name for the ship colour
            // instead of the gamertag.
            if (lobby == true)
            {
                scale *= 1.3f;
                if (switchText == true)
                    name = Ship.TeamNames[(int)playerData.ShipColor];
            }
            
            // Tint color based on ship color
            Color color = (playerData.Ship == null) ? Ship.ShipColors[(int)playerData.ShipColor] : playerData.Ship.Color;

            #region Draw Text
            Vector2 origin = playerFont.MeasureString(name);
            // Offsets the name 5 pixels away from the screen's vertical middle, downward for HUDs
            // in the lower half and upward in the upper half.
            Vector2 padding = new Vector2(0, position.Y > 500 ? 5 : -5);
            Vector2 darkvec = position;

            float RespawnTimer = 0;

            // set respawn timer
            RespawnTimer = playerData.Ship.RespawnTimer;
            // While the respawn timer is between 0.1 and 4.9, a bar replaces the name. It is
            // cropped to (5 - timer) / 5 of its width, so at 2.5 seconds it shows half.
            if (RespawnTimer > 0.1f && RespawnTimer < 4.9f)
            {
                Rectangle sourceRectangle = new Rectangle(0, 0, (int)(respawningTexture.Width * (5 - RespawnTimer) / 5), respawningTexture.Height);
                spriteBatch.Draw(respawningTexture, darkvec, sourceRectangle, Color.White * .5f, 0, new Vector2((float)respawningTexture.Width / 2, (float)respawningTexture.Height / 2), 1, SpriteEffects.None, 0);

            }
            else
                spriteBatch.DrawString(playerFont, name, darkvec + padding, color, 0, new Vector2(origin.X / 2, origin.Y / 2), scale, SpriteEffects.None, 0);


            Texture2D chatTexture = null;
            float chatTextureScale = 0f;
            Vector2 chatTextureVector = Vector2.Zero;
            #region Determine chatTexture 
            // Without voice the unavailable icon shows. Otherwise mute takes precedence over
            // talking, which takes precedence over plain available.
            if (networkGamer.HasVoice)
            {
                chatTexture = chatAbleTexture;
                if (networkGamer.IsMutedByLocalUser)
                {
                    chatTexture = chatMuteTexture;
                }
                else if (networkGamer.IsTalking)
                {
                    chatTexture = chatTalkingTexture;
                }
            }
            else
            {
                chatTexture = chatUnavailable;
            }
            #endregion

            Vector2 v;
            if (chatTexture != null)
            {
                // In game, the icon sits 96 to the right and 23 up or down, sized to 90% of the
                // text height. In the lobby it sits left of the name at 1.4 times the text height.
                if (lobby == false)
                {
                    v = new Vector2(96, position.Y > 500 ? 23 : -23);
                    chatTextureVector = position + v;
                    chatTextureScale = 0.9f * origin.Y / (float)chatTexture.Height;
                }
                else
                {
                    chatTextureScale = 1.4f * origin.Y / (float)chatTexture.Height;
                    chatTextureVector = new Vector2(darkvec.X - 140 -  1.1f * chatTextureScale * chatTexture.Width / 2, darkvec.Y);
                }
                spriteBatch.Draw(chatTexture, chatTextureVector, null, Color.White * .5f, 0, new Vector2(chatTexture.Width / 2, chatTexture.Height / 2), chatTextureScale, SpriteEffects.None, 0f);
                
            }
            #endregion
            #region Draw Specifics

            if (lobby == true)
            {
                #region Lobby HUD

                // The lobby bar is 400 pixels at full load, so 60% progress fills 240.
                if (loadProgress < 100)
                {
                    spriteBatch.Draw(blankTexture, new Rectangle(200, 620, 400, 60), Color.DarkGray * .3f);
                    spriteBatch.Draw(blankTexture, new Rectangle(200, 620, loadProgress * 4, 60), Color.LightGreen * .3f);
                }

                // Ship.Draw reads the ship's own fields, so shield, radius, position and rotation
                // are overridden to draw a still preview beside the name and restored afterwards,
                // leaving the live ship unchanged.
                if (playerData.Ship != null)
                {
                    float tempShield = playerData.Ship.Shield;
                    float tempRadius = playerData.Ship.Radius;
                    Vector2 tempPosition = playerData.Ship.Position;
                    float tempRotation = playerData.Ship.Rotation;

                    playerData.Ship.Shield = 0;
                    playerData.Ship.Radius = .6f * origin.Y;
                    playerData.Ship.Position = new Vector2(darkvec.X + 180, darkvec.Y);
                    playerData.Ship.Rotation = 0;

                    playerData.Ship.Draw(0, spriteBatch);

                    playerData.Ship.Rotation = tempRotation;
                    playerData.Ship.Position = tempPosition;
                    playerData.Ship.Shield = tempShield;
                    playerData.Ship.Radius = tempRadius;
                }

                // Ready gamers get a tick icon, and others get their ship's stat bars.
                if (networkGamer.IsReady == true)
                {
                    if (readyTexture != null)
                    {
                        float localScale = 0.9f * origin.Y / (float)readyTexture.Height;
                        Vector2 localVector = new Vector2(darkvec.X + 230, darkvec.Y);
                        spriteBatch.Draw(readyTexture, localVector, null, Color.White, 0, new Vector2(readyTexture.Width / 2, readyTexture.Height / 2), localScale, SpriteEffects.None, 0);
                    }
                }
                else
                {
                    if (notReadyTexture != null)
                    {

                        float localScale = 0.9f * origin.Y / (float)readyTexture.Height;
                        Vector2 localVector2 = new Vector2(darkvec.X + 230, darkvec.Y);

                        int shipType = playerData.Ship.Variation;
                        // Stats are scaled into fractions of an 80-pixel bar: speed over 400,
                        // shield over 130, turning over 10. For example, a full speed of 300 fills
                        // 60 pixels.
                        float speedBar = Ship.fullSpeed[shipType] / 400;
                        float shieldBar = Ship.shieldMaximum[shipType] / 130;
                        float turningBar = Ship.rotationRadiansPerSecond[shipType] / 10;

                        int uniformWidth = 80;
                        // The dark box is drawn first so the three bars, at 11 and 13 pixel
                        // spacing, appear on it, with the stat frame texture last on top.
                        spriteBatch.Draw(blankTexture, new Rectangle((int)localVector2.X - 16, (int)localVector2.Y - 13, uniformWidth, 35), Color.DarkBlue);
                        spriteBatch.Draw(blankTexture, new Rectangle((int)localVector2.X - 16, (int)localVector2.Y - 11, (int)(uniformWidth * speedBar), 5), Color.Lime);
                        spriteBatch.Draw(blankTexture, new Rectangle((int)localVector2.X - 16, (int)localVector2.Y + 1, (int)(uniformWidth * shieldBar), 5), Color.Yellow);
                        spriteBatch.Draw(blankTexture, new Rectangle((int)localVector2.X - 16, (int)localVector2.Y + 14, (int)(uniformWidth * turningBar), 5), Color.Orange);
                        spriteBatch.Draw(shipPropertiesTexture, localVector2, null, Color.White, 0, new Vector2(readyTexture.Width / 2, readyTexture.Height / 2), localScale * 1.2f, SpriteEffects.None, 0);

                    }
                }
                

                #endregion
            }
            else
            {
                // Player HUDs

                if (playerData.Ship != null)
                {
                    // Find Kills and deaths
                    string killstring = string.Empty;

                    // Killstring revolves around Ship state.
                    if (playerData.Ship.Active == true)
                    {
                        // The score picks a display string from WorldRules.stringList, with the
                        // score wrapped below 1000.
                        killstring = WorldRules.stringList[playerData.Ship.Score % 1000];
                    }
                    else
                    {
                        // Implode and detonate Ship sequence while player is dead.
                        cameraZoom = (playerData.Ship.RespawnTimer>3.2f) ? 1f + (((float)Math.Sin(((5f - playerData.Ship.RespawnTimer) * Math.PI * 30) ) / 20f) * (playerData.Ship.RespawnTimer - 3.2f) / 3.2f) : 1f;
                        // For the first part of a 5-second respawn timer, while it is above 3.2,
                        // the camera zoom and jiggle oscillate with an amplitude that falls
                        // linearly to zero at 3.2. At 4.95 seconds the jiggle is 30 * sin(1.5π) *
                        // 0.55, about -16 pixels.
                        cameraJiggle = (playerData.Ship.RespawnTimer>3.2f) ? 0f + (((float)Math.Sin(((5f - playerData.Ship.RespawnTimer) * Math.PI * 20) )) * 30f * (playerData.Ship.RespawnTimer - 3.2f) / 3.2f) : 0f;
                        // Bloom level follows the timer: (timer - 2) * 3 truncated, so 4.5 seconds
                        // gives 7 and anything at or below 2 gives 0.
                        WorldRules.BloomIndex = (BloomType) ((playerData.Ship.RespawnTimer > 2) ? (int)((playerData.Ship.RespawnTimer - 2) * 3) : 0);

                        killstring = WorldRules.stringList[playerData.Ship.Score % 1000];
                    }

                    // Construct Score Display
                    Vector2 size = playerFont.MeasureString(killstring);
                    // The score sits 61 to the right and 48 above or below the anchor.
                    Vector2 headVector = new Vector2(61, position.Y > 500 ? 48 : -48);
                    Vector2 darkKillVector = position + headVector;
                    spriteBatch.DrawString(playerFont, killstring, darkKillVector, color, 0, new Vector2(size.X / 2, size.Y / 2), 1f, SpriteEffects.None, 0);

                    // After a win the score is repeated larger in the digits font, 115 pixels
                    // toward the screen's middle.
                    if (GameWon == true)
                    {
                        Vector2 digitsPadding = new Vector2(0, position.Y > 500 ? -115 : 115);
                        string digitsKillString = WorldRules.ConstructDigitsString(killstring, digitsFont);

                        spriteBatch.DrawString(digitsFont, digitsKillString, darkKillVector + digitsPadding, color, 0, new Vector2(25, 40), 1.4f, SpriteEffects.None, 0);

                    }


                    // Take position
                    Vector2 barHeadVector = new Vector2(-65, position.Y > 500 ? 30 : -50);
                    Vector2 darkHealthVector = position + barHeadVector;

                    // Construct health bar
                    float damagedRatio = playerData.Ship.Shield / 120f;

                    // The shield fills shield / 120 of 110 pixels, so a shield of 60 shows 55
                    // pixels over a black background 113 wide.
                    int healthBarWidth = 110;

                    spriteBatch.Draw(blankTexture, new Rectangle((int)darkHealthVector.X - 9, (int)darkHealthVector.Y + (position.Y > 500 ? 31 : -17), healthBarWidth + 3, 6), Color.Black * .7f);
                    spriteBatch.Draw(blankTexture, new Rectangle((int)darkHealthVector.X - 9, (int)darkHealthVector.Y + (position.Y > 500 ? 31 : -17), (int)(damagedRatio * healthBarWidth), 6), Color.White * .5f);

                    // Rounds the bauble count up, so 2.3 baubles draws 3 icons.
                    int numberOfBaubles = (int)playerData.Ship.BaubleCount;
                    if (playerData.Ship.BaubleCount - numberOfBaubles > 0)
                        numberOfBaubles++;

                    // Icons are placed side by side, spaced by the texture width times 0.23, and
                    // use the textures for the player's ship colour.
                    for (int i = 0; i < numberOfBaubles; i++)
                    {
                        float baubleScale = .23f;

                        spriteBatch.Draw(baubleTextures[(int)playerData.ShipColor],
                            darkHealthVector + new Vector2((i) * baubleTextures[(int)playerData.ShipColor].Width * baubleScale, 0), null, Color.White * .5f, 0, new Vector2(baubleTextures[(int)playerData.ShipColor].Width / 2, 0), baubleScale, SpriteEffects.None, 0);
                        spriteBatch.Draw(baubleHangerTextures[(int)playerData.ShipColor],
                            darkHealthVector + new Vector2((i) * baubleTextures[(int)playerData.ShipColor].Width * baubleScale, 0), null, Color.White * .5f, 0, new Vector2(baubleHangerTextures[(int)playerData.ShipColor].Width / 2, 0), baubleScale, SpriteEffects.None, 0);

                    }
                    Vector2 barVector = new Vector2(12, position.Y > 500 ? 66 : -66);
                    Vector2 darkBarVector = position + barVector;

                    // The overlay turns red while the ship is inactive and is flipped for HUDs in
                    // the lower half.
                    spriteBatch.Draw(playerHudOverlayTexture, darkBarVector, null, playerData.Ship.Active == true ? Color.White * .5f : Color.Red * .5f, 0, new Vector2(playerHudOverlayTexture.Width / 2, playerHudOverlayTexture.Height / 2), 1, position.Y > 500 ? SpriteEffects.FlipVertically : SpriteEffects.None, 0);

                    spriteBatch.Draw(shieldTexture, new Vector2((int)darkHealthVector.X - 35, (int)darkHealthVector.Y + (position.Y > 500 ? 24 : -24)), null, Color.White * .5f, 0, new Vector2(0, 0), 1, position.Y > 500 ? SpriteEffects.FlipVertically : SpriteEffects.None, 0);

                }

            }

            #endregion
        }

        #region Draw Single Player Data (For Single Player)
        /// <summary>
        /// Single-player version of the lobby panel. It draws the gamertag, the team name 120
        /// pixels below with its bauble, a 700-pixel load bar, a preview of the chosen ship type
        /// that is dimmed when not available, and ship stats from WorldRules.shipList while the
        /// gamer is not ready. It has no in-game HUD branch.
        /// </summary>
        public void DrawSinglePlayerData(float totalTime, NetworkGamer networkGamer, Vector2 position, SpriteBatch spriteBatch, bool lobby, bool switchText, bool ShipAvailable)
        {
            if (networkGamer == null)
            {
                throw new ArgumentNullException("networkGamer");
            }

            if (spriteBatch == null)
            {
                throw new ArgumentNullException("spriteBatch");
            }

            PlayerData playerData = networkGamer.Tag as PlayerData;

            if (playerData == null)
            {
                return;
            }

            // Set the scale
            float scale = .75f;
            // scale sizes the text. scale2 sizes the ship preview, pulsing between 1.0 and 1.08
            // for the local gamer.
            float scale2 = .55f;

            if (networkGamer.IsLocal)
            {
                scale2 = 1f + (.04f * (1 + (float)Math.Sin(totalTime * 4)));
            }

            // Find the gamer's name: differs between lobby screen vs. player HUD
            string name = networkGamer.Gamertag;
            if (lobby == true)
            {
                scale *= 1.3f;
                if (switchText == true)
                    name = Ship.TeamNames[(int)playerData.ShipColor];
            }

            Color color = (playerData.Ship == null) ? Ship.ShipColors[(int)playerData.ShipColor] : playerData.Ship.Color;


            Vector2 origin = playerFont.MeasureString(name);
            Vector2 darkvec = position;

            // The first label is always the gamertag. The team name is drawn separately below.
            spriteBatch.DrawString(playerFont, name, darkvec, color, 0, new Vector2(origin.X / 2, origin.Y / 2), scale, SpriteEffects.None, 0);

            Vector2 shipNamevec = darkvec;
            shipNamevec.Y += 120;

            name = Ship.TeamNames[(int)playerData.ShipColor];
            origin = playerFont.MeasureString(name);

            spriteBatch.DrawString(playerFont, name, shipNamevec, color, 0, new Vector2(origin.X / 2, origin.Y / 2), scale, SpriteEffects.None, 0);

            // The bauble for the ship colour is drawn only once its textures are loaded at step
            // 90, since this panel can be drawn during loading.
            if (baubleTextures[(int)playerData.ShipColor] != null && baubleHangerTextures[(int)playerData.ShipColor] != null)
            {
                Vector2 baubleOffset = new Vector2(190, 0);

                spriteBatch.Draw(baubleTextures[(int)playerData.ShipColor], shipNamevec + baubleOffset,
                    null, Color.White, 0, new Vector2(baubleTextures[(int)playerData.ShipColor].Width / 2, baubleTextures[(int)playerData.ShipColor].Height / 2), .6f, SpriteEffects.None, 0);
                spriteBatch.Draw(baubleHangerTextures[(int)playerData.ShipColor], shipNamevec + baubleOffset,
                    null, Color.White, 0, new Vector2(baubleTextures[(int)playerData.ShipColor].Width / 2, baubleTextures[(int)playerData.ShipColor].Height / 2), .6f, SpriteEffects.None, 0);

            }

            #region Draw HUD


            if (lobby == true)
            {
                #region Lobby HUD

                // Load bar at 7 pixels per percent, so 100% fills all 700.
                if (loadProgress < 100)
                {
                    spriteBatch.Draw(blankTexture, new Rectangle(290, 530, 700, 60), Color.DarkGray * .3f);
                    spriteBatch.Draw(blankTexture, new Rectangle(290, 530, loadProgress * 7, 60), Color.LightGreen * .3f);
                }

                if (playerData.Ship != null)
                {
                    float tempShield = playerData.Ship.Shield;
                    float tempRadius = playerData.Ship.Radius;
                    Vector2 tempPosition = playerData.Ship.Position;
                    float tempRotation = playerData.Ship.Rotation;

                    playerData.Ship.Shield = 0;
                    // Ship fields are overridden and restored as in DrawPlayerData. Here only the
                    // preview Position is read, to place the textures drawn directly from
                    // WorldRules.
                    playerData.Ship.Radius = 50.6f * scale2;
                    playerData.Ship.Position = new Vector2(darkvec.X + 365, darkvec.Y + 20);
                    playerData.Ship.Rotation = 0;

                    // An available ship draws at full colour with the team-coloured overlay.
                    // Otherwise both layers use a 30% grey at 70% alpha.
                    if (ShipAvailable == true)
                    {
                        spriteBatch.Draw(WorldRules.primaryShipTextures[WorldRules.currentLocalShipType], playerData.Ship.Position, null, Color.White, 0, new Vector2(WorldRules.primaryShipTextures[WorldRules.currentLocalShipType].Width / 2, WorldRules.primaryShipTextures[WorldRules.currentLocalShipType].Height / 2), 1.8f * scale2, SpriteEffects.None, 0);
                        spriteBatch.Draw(WorldRules.overlayShipTextures[WorldRules.currentLocalShipType], playerData.Ship.Position, null, color, 0, new Vector2(WorldRules.primaryShipTextures[WorldRules.currentLocalShipType].Width / 2, WorldRules.primaryShipTextures[WorldRules.currentLocalShipType].Height / 2), 1.8f * scale2, SpriteEffects.None, 0);
                    }
                    else
                    {
                        // The same dim tint is used for both layers, so a ship that is not
                        // available shows no team colour.
                        Color transparencyShade = new Color(0.3f, 0.3f, 0.3f, 0.7f);
                        spriteBatch.Draw(WorldRules.primaryShipTextures[WorldRules.currentLocalShipType], playerData.Ship.Position, null, transparencyShade, 0, new Vector2(WorldRules.primaryShipTextures[WorldRules.currentLocalShipType].Width / 2, WorldRules.primaryShipTextures[WorldRules.currentLocalShipType].Height / 2), 1.8f * scale2, SpriteEffects.None, 0);
                        spriteBatch.Draw(WorldRules.overlayShipTextures[WorldRules.currentLocalShipType], playerData.Ship.Position, null, transparencyShade, 0, new Vector2(WorldRules.primaryShipTextures[WorldRules.currentLocalShipType].Width / 2, WorldRules.primaryShipTextures[WorldRules.currentLocalShipType].Height / 2), 1.8f * scale2, SpriteEffects.None, 0);
                    }

                    

                    playerData.Ship.Rotation = tempRotation;
                    playerData.Ship.Position = tempPosition;
                    playerData.Ship.Shield = tempShield;
                    playerData.Ship.Radius = tempRadius;
                }

                if (networkGamer.IsReady == false)
                {
                    if (notReadyTexture != null)
                    {
                        float localScale = 1.1f;
                        Vector2 localVector2 = new Vector2(darkvec.X + 295, darkvec.Y + 95);

                        int shipType = playerData.Ship.Variation;

                        String shipName = "";
                        float speedBar = 0 ;
                        float shieldBar = 0 ;
                        float turningBar = 0;

                        // Stats come from WorldRules.shipList only when it has an entry for this
                        // ship type. Otherwise the name stays empty and the bars stay at zero
                        // width.
                        if (WorldRules.shipList != null && (WorldRules.shipList.Count > shipType))
                        {
                            shipName = WorldRules.shipList[shipType].shipName;
                            speedBar = WorldRules.shipList[shipType].fullSpeed / 400;
                            shieldBar = (float)(WorldRules.shipList[shipType].fullShield) / 130;
                            turningBar = WorldRules.shipList[shipType].turn / 10;

                        }


                        // Bars span 90% of the stat frame's scaled width, so a frame 200 wide at
                        // 1.1 scale gives 198 pixels.
                        int uniformWidth = (int)((float) shipPropertiesTexture.Width * .9f * localScale) ;
                        Vector2 barPos = new Vector2(localVector2.X + 10 * localScale, localVector2.Y + 18 * localScale);
                        // The three bars are 18 scaled pixels apart, starting 10 and 18 scaled
                        // pixels inside the frame.
                        int uniformVOffset = (int) (18 * localScale) ;

                        spriteBatch.Draw(blankTexture, new Rectangle((int)barPos.X, (int)barPos.Y , (int)(uniformWidth * speedBar), (int)(5 * localScale)), Color.Lime);
                        spriteBatch.Draw(blankTexture, new Rectangle((int)barPos.X, (int)barPos.Y + uniformVOffset, (int)(uniformWidth * shieldBar), (int)(5 * localScale)), Color.Yellow);
                        spriteBatch.Draw(blankTexture, new Rectangle((int)barPos.X, (int)barPos.Y + 2 * uniformVOffset, (int)(uniformWidth * turningBar), (int)(5 * localScale)), Color.Orange);

                        spriteBatch.Draw(shipPropertiesTexture, localVector2, null, Color.White, 0, new Vector2(0 ,0), localScale , SpriteEffects.None, 0);
                        // The ship name is centred over the frame, 20 pixels above it.
                        localVector2.X = localVector2.X + shipPropertiesTexture.Width / 2 * localScale;
                        localVector2.Y = localVector2.Y - 20;
                        origin = playerFont.MeasureString(shipName);
                        spriteBatch.DrawString(playerFont, shipName, localVector2, color, 0, new Vector2(origin.X / 2, origin.Y / 2), scale, SpriteEffects.None, 0);


                    }
                }
                

                #endregion
            }


            #endregion



        }
        #endregion
        #region DrawFakePlayerData (For Single Player Play)
        /// <summary>
        /// Draws a menu placeholder HUD for slot selectedPlayer from fixed tables of names, scores
        /// and bauble counts, using the same layout as the in-game HUD with a fixed shield bar.
        /// selectedPlayer must index all these tables and the colour and bauble texture arrays; the
        /// names table has 10 entries.
        /// </summary>
        public void DrawFakePlayerData(float totalTime, int selectedPlayer, Vector2 position, SpriteBatch spriteBatch, bool lobby, bool switchText)
        {
            // Per-slot display scores and bauble counts, indexed by selectedPlayer.
            int[] fakeCurrentGamePoints = { 0 , 2 , 8, 5 , 4 , 9 , 3, 2 , 4 , 1 , 6 };
            int[] fakeGamePower = {0, 2,2,3,4,1,2,4,3,1,1};
            string[] fakePlayerNames = { "MechWarrior959", "HomerGypsum", "Giggetteeee22", "ShutUpNebula100", "HaaaamBoning145", "GeordieRoxx2", "CometRider55", "SugaMause66", "StringBean332", "QuantumCreep01" };

            // Set the scale
            float scale = .55f;
            
            // Find the gamer's name: differs between lobby screen vs. player HUD
            string name = fakePlayerNames[selectedPlayer];
            if (lobby == true)
            {
                scale *= 1.3f;
                if (switchText == true)
                    name = Ship.TeamNames[selectedPlayer];
            }

           
            // The slot index doubles as the colour index and the bauble texture index.
            Color color = Ship.ShipColors[selectedPlayer];

            Vector2 origin = playerFont.MeasureString(name);
            Vector2 darkvec = position;
            Vector2 padding = new Vector2(0, position.Y > 500 ? 5 : -5);
            
            spriteBatch.DrawString(playerFont, name, darkvec + padding, color, 0, new Vector2(origin.X / 2, origin.Y / 2), scale, SpriteEffects.None, 0);


            Texture2D chatTexture = null;
            float chatTextureScale = 0f;
            Vector2 chatTextureVector = Vector2.Zero;
            #region Determine chatTexture 

            // Always shows the voice-available icon.
            chatTexture = chatAbleTexture;
            

            #endregion
            
            Vector2 v;
            if (chatTexture != null)
            {
                if (lobby == false)
                {
                    v = new Vector2(96, position.Y > 500 ? 23 : -23);
                    chatTextureVector = position + v;
                    chatTextureScale = 0.9f * origin.Y / (float)chatTexture.Height;
                }
                else
                {
                    chatTextureScale = 1.4f * origin.Y / (float)chatTexture.Height;
                    chatTextureVector = new Vector2(darkvec.X - 140 - 1.1f * chatTextureScale * chatTexture.Width / 2, darkvec.Y);
                }
                spriteBatch.Draw(chatTexture, chatTextureVector, null, Color.White * .5f, 0, new Vector2(chatTexture.Width / 2, chatTexture.Height / 2), chatTextureScale, SpriteEffects.None, 0);

            }
            #region Draw HUD

            // Find Kills and deaths
            string killstring = string.Empty;

            // The score string comes from stringList, as for real players.
            killstring = WorldRules.stringList[fakeCurrentGamePoints[selectedPlayer] % 1000];

            // Construct Score Display
            Vector2 size = playerFont.MeasureString(killstring);
            Vector2 headVector = new Vector2(61, position.Y > 500 ? 48 : -48);
            Vector2 darkKillVector = position + headVector;
            spriteBatch.DrawString(playerFont, killstring, darkKillVector, color, 0, new Vector2(size.X / 2, size.Y / 2), 1f, SpriteEffects.None, 0);

            if (GameWon == true)
            {
                Vector2 digitsPadding = new Vector2(0, position.Y > 500 ? -115 : 115);
                string digitsKillString = WorldRules.ConstructDigitsString(killstring, digitsFont);

                spriteBatch.DrawString(digitsFont, digitsKillString, darkKillVector + digitsPadding, color, 0, new Vector2(25, 40), 1.4f, SpriteEffects.None, 0);
            }


            // Take position
            Vector2 barHeadVector = new Vector2(-65, position.Y > 500 ? 30 : -50);
            Vector2 darkHealthVector = position + barHeadVector;

            // Construct health bar
            float damagedRatio = 110f / 120f;

            // The bar is fixed at 110/120 of 110 pixels, about 100 pixels.
            int healthBarWidth = 110;

            spriteBatch.Draw(blankTexture, new Rectangle((int)darkHealthVector.X - 9, (int)darkHealthVector.Y + (position.Y > 500 ? 31 : -17), healthBarWidth + 3, 6), Color.Black * .7f);
            spriteBatch.Draw(blankTexture, new Rectangle((int)darkHealthVector.X - 9, (int)darkHealthVector.Y + (position.Y > 500 ? 31 : -17), (int)(damagedRatio * healthBarWidth), 6), Color.White * .5f);

            // Bauble icons come straight from the table, without the rounding up used for real
            // ships.
            int numberOfBaubles = fakeGamePower[selectedPlayer];

            for (int i = 0; i < numberOfBaubles; i++)
            {
                float baubleScale = .23f;

                spriteBatch.Draw(baubleTextures[selectedPlayer],
                    darkHealthVector + new Vector2((i) * baubleTextures[selectedPlayer].Width * baubleScale, 0), null, Color.White * .5f, 0, new Vector2(baubleTextures[selectedPlayer].Width / 2, 0), baubleScale, SpriteEffects.None, 0);
                spriteBatch.Draw(baubleHangerTextures[selectedPlayer],
                    darkHealthVector + new Vector2((i) * baubleTextures[selectedPlayer].Width * baubleScale, 0), null, Color.White * .5f, 0, new Vector2(baubleHangerTextures[selectedPlayer].Width / 2, 0), baubleScale, SpriteEffects.None, 0);

            }
            Vector2 barVector = new Vector2(12, position.Y > 500 ? 66 : -66);
            Vector2 darkBarVector = position + barVector;

            spriteBatch.Draw(playerHudOverlayTexture, darkBarVector, null, Color.White * .5f, 0, new Vector2(playerHudOverlayTexture.Width / 2, playerHudOverlayTexture.Height / 2), 1, position.Y > 500 ? SpriteEffects.FlipVertically : SpriteEffects.None, 0);

            spriteBatch.Draw(shieldTexture, new Vector2((int)darkHealthVector.X - 35, (int)darkHealthVector.Y + (position.Y > 500 ? 24 : -24)), Color.White * .5f);


            #endregion
        }
        #endregion // Draw Fake Player Data from Main Menu
        #endregion
        #region Dispose
        /// <summary>
        /// The finalizer path passes false, which skips every release step, since the objects
        /// involved may already have been finalised.
        /// </summary>
        ~World()
        {

            // Finalizer calls Dispose(false)
            Dispose(false);
        }
        /// <summary>
        /// Releases everything, then stops the finalizer from running again for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Tell the garbage collector not to call the finalize
            // method since everything's been disposed manually

            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// With disposing true, it silences every bot and player ship, closes the packet reader and
        /// writer, disposes the sprite batch and unloads static content for ships, baubles,
        /// projectiles and several power-up classes. Those are static, so the unloading affects
        /// every user of those classes.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Locks on the instance so two threads cannot release the same fields at once.
                // Each field is nulled after release, so a second call skips it.
                lock (this)
                {
                    // Sounds are stopped on bots before the session's player ships, and both
                    // before any content is unloaded.
                    for (int i = 0; i < botShips.Length; i++)
                    {
                        if (botShips[i] != null)
                        {
                            botShips[i].KillSound();
                        }
                    }

                    foreach (NetworkGamer gamer in networkSession.AllGamers)
                    {
                        PlayerData playerData = gamer.Tag as PlayerData;

                        if (playerData != null && playerData.Ship != null)
                        {
                            playerData.Ship.KillSound();
                        }
                    }


                    // Null checks let the release steps run safely even when Dispose is called
                    // again.
                    if (packetReader != null)
                    {
                        packetReader.Close();
                        packetReader = null;
                    }
                    if (packetWriter != null)
                    {
                        packetWriter.Close();
                        packetWriter = null;
                    }
                    if (spriteBatch != null)
                    {
                        spriteBatch.Dispose();
                        spriteBatch = null;
                    }

                    // Ship and projectile content unloads after their sounds have been killed
                    // above.
                    Ship.UnloadContent();
                    Bauble.UnloadContent();
                    LaserProjectile.UnloadContent();
                    MineProjectile.UnloadContent();
                    SuperMineProjectile.UnloadContent();
                    RocketProjectile.UnloadContent();

                    DoubleLaserPowerUp.UnloadContent();
                    TripleLaserPowerUp.UnloadContent();
                    TwoWayLaserPowerUp.UnloadContent();
                    ThreeWayLaserPowerUp.UnloadContent();

                    TurboBoostPowerUp.UnloadContent();
                }
            }
        }
        #endregion





    }

}
