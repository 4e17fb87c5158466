/*
 * Holds the game's shared state as static fields and fills it through loader methods: settings,
 * mission and ship tables, cached textures, pooled particle effects and a cache of number strings.
 * The loaders must run in order, because defineShips fills shipList, which loadShipAndRankGraphics
 * then reads for ten ship file names. LoadContent4UIVFX needs basicFXRenderer assigned beforehand,
 * since it calls LoadContent on it. The helpers at the end build digit strings for a sprite font,
 * draw a stretched-texture line and test whether a point is near the view. The small Text class
 * pairs a position, a string and a color, and scoreSharingEvents holds a list of them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Highscores2;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;
using TiledLib;
using System.Linq;

namespace DalvaVo
{
    /// <summary>
    /// Global game rules, settings and shared resources
    /// </summary>
    public class WorldRules
    {
        #region Declarations

        public static bool debugScreens = false;
        /// <summary>
        /// These fields are static and mutable, so every screen that reads WorldRules sees the same
        /// value; the engagement starts as Training until something reassigns it.
        /// </summary>
        public static EngagementType currentEngagement = EngagementType.Training;
        public static int currentMissionIndex = 0;
        /// <summary>
        /// Stays null until assigned outside the loaders shown here, which only append to
        /// missionList and never pick a current mission.
        /// </summary>
        public static Mission currentMission;
        public static int maxMissionIndex;
        public static int totalBotShips = 0;
        public static int KillsRequired = 5;
        public static int maxDeaths = 0;
        public static int MaxPlayers = 0;
        public static int secondsAllowed = 180;
        public static int secondsRemaining = 500;

        public  static float ScorePositionOffset = 0.05f;

        public static int killerThreshold = 2;

        /// <summary>
        /// Per-shot energy costs; a mine or ghost shot costs five times a laser shot (0.05 against
        /// 0.01).
        /// </summary>
        public static float laserEnergyDepletion = 0.01f;
        public static float rocketEnergyDepletion = 0.02f;
        public static float mineEnergyDepletion = 0.05f;
        public static float ghostEnergyDepletion = 0.05f;
        private const float laserSpread = 8.0f; // in degrees
        /// <summary>
        /// Sets how many weapon slots loadShipAndRankGraphics walks; it matches the length of
        /// weaponTextures.
        /// </summary>
        private const int weaponVariations = 8;
        public static int superShieldsThreshold = 4;
        public static int superMinesThreshold = 3;

        public static AsteroidDensity AsteroidDensity = AsteroidDensity.Low;
        public static WallStyle WallStyle = WallStyle.Three;
        public static bool MotionBlur = true;
        public static bool NeonEffect = true;
        public static bool Invincibility = false;
        public static bool ShowTrailer = false;
        public static BloomType BloomIndex = BloomType.Normal;
        public static string laser1Sound = "XShoot1";
        public static string laser2Sound = "fire_laser1";
        public static string laser3Sound = "XShoot2";

        /// <summary>
        /// Unlike the other members this field is not static, so it is reached only through a
        /// WorldRules instance.
        /// </summary>
        public BloomSettings CustomBloomSettings =
                    new BloomSettings("Crazy", 0, 10, 4, 1,.5f, .5f);


        public static List<Text> scoreSharingEvents = new List<Text>();
        /// <summary>
        /// Ten names; defineShips copies entry N into ship N, so reordering this array renames the
        /// ships in shipList.
        /// </summary>
        public static readonly string[] ShipNames = new[] { "Tornado", "Pod", "Viggen", "Lightning", "Tiberius", "Bantam", "Eagle", "Baracuda", "Photonic", "Hunderd"}; 

        /// <summary>
        /// Eighteen colors; any code indexing this array must keep its index between 0 and 17.
        /// </summary>
        public static readonly Color[] BoardColors = new[]
        {
            Color.Wheat, Color.AntiqueWhite, Color.Fuchsia, Color.Lime, Color.LightSeaGreen, Color.LightGray,
            Color.Gold, Color.Aquamarine, Color.Orange, Color.LightPink, Color.Lavender, Color.OrangeRed,
            Color.Plum, Color.Tan, Color.YellowGreen, Color.Azure, Color.Aqua, Color.Salmon
        };

        public static Microsoft.Xna.Framework.Storage.StorageDevice storageDevice;
        public static bool storageDeviceRequested = false;

        // "Game" attributes that are constant
        public static readonly bool[]  shipAvailableInTrialGame = { true, true, false, false, false, false, false, false, false, false};
        public static double menuTransOnTime = 1.0;
        public static double menuTransOffTime = 1.0;
        public static int menuTitleVerticalPosition = 50;

        // "Game" global attributes changeable by the run time program.

        public static float SFXVolume = 0.5f;
        public static float MusicVolume = 0.5f;
       //1.0 is max, 0.0 is no volume.
        public static int FrameCounter = 0;
        public static int LobbyScreeenFrameCounter = 0;
        public static int ActiveParticleEffects = 0;

        public static Matrix globalCameraTransform;

        public static int graphicZoomCounter;

        public static float mouseSpeed;

        // Really really silly work arounds so you can turn various VFX on/off for debugging purposes.
        // For example a crazy number of VFX get included in screenshots for some reason.
        public static bool ParticleEffectsEnabled = true;
        public static bool OverviewEnabled = false;

        public static Texture2D blankTexture;

        // Centralised VFX controlling code, with at least 1 spare VFX for each.
        public static ParticleEffect UIVFX = new ParticleEffect();
        /// <summary>
        /// Fixed-size pools filled by LoadContent4LaserVFX, one independent copy per slot: 200
        /// laser trails and 200 laser explosions, 50 each of rocket, rocket-explosion, mine and
        /// super-mine effects, and 10 power-up effects.
        /// </summary>
        public static ParticleEffect[] PowerUpVFX = new ParticleEffect[10];
        public static ParticleEffect[] LaserVFX = new ParticleEffect[200];
        public static ParticleEffect[] RocketVFX = new ParticleEffect[50];
        public static ParticleEffect[] LaserExplosionVFX = new ParticleEffect[200];
        public static ParticleEffect[] RocketExplosionVFX = new ParticleEffect[50];
        public static ParticleEffect[] MineExplosionVFX = new ParticleEffect[50];
        public static ParticleEffect[] SuperMineExplosionVFX = new ParticleEffect[50];

        // Really really silly work around so we don't overload the renderers for some reason >:-( no idea why yet
        public static int LaserVFXFiredThisFrame = 0;
        public static int RocketVFXFiredThisFrame = 0;
        public static int PowerUpVFXFiredThisFrame = 0;
        public static int LaserExplosionVFXFiredThisFrame = 0;
        public static int RocketExplosionVFXFiredThisFrame = 0;
        public static int MineExplosionVFXFiredThisFrame = 0;
        public static int SuperMineExplosionVFXFiredThisFrame = 0;

        public static Renderer basicFXRenderer;

        public static XBLIGProgress currentGamerProgress;

        #endregion
        #region Video

        public static Texture2D RedXTexture;

        public static bool moveTimerOn;

        public static int startingLayout;
        public static int layoutChangeMode;
        public static int layoutSource;
        public static int startingTileset;
        public static int tilesetChangeMode;

        // Controls for game session
        public static PlayerIndex controllingPlayer = PlayerIndex.One;

        // Storage of graphics -- this is really ugly but will make it easier for us to adjust ship balancing in this game
        public static Texture2D[] levelIconTextures = new Texture2D[6];
        /// <summary>
        /// Indexed by ship number 0 to 9 in the same order as shipList; each primary texture has a
        /// matching overlay at the same index.
        /// </summary>
        public static Texture2D[] primaryShipTextures = new Texture2D[10];
        public static Texture2D[] overlayShipTextures = new Texture2D[10];
        public static Texture2D[] weaponTextures = new Texture2D[8];
        /// <summary>
        /// Its Length of 10 drives the rank loading loop, so it must match the ten rank file names
        /// in loadShipAndRankGraphics.
        /// </summary>
        public static Texture2D[] rankTexture = new Texture2D[10];

        /// <summary>
        /// Both mission loaders append here without clearing it, so calling a loader twice, or
        /// calling both, leaves duplicate missions in the list.
        /// </summary>
        public static List<Mission> missionList = new List<Mission>();
        public static List<ShipDefinition> shipList = new List<ShipDefinition>();
        /// <summary>
        /// Filled by definePoem in reversed order, so index 0 holds the poem's last line.
        /// </summary>
        public static List<string> poemList = new List<string>();

        /// <summary>
        /// Plain property bag for one mission's win and lose terms: kills needed, deaths allowed,
        /// bot count and skill, time limit in seconds, and a display title.
        /// </summary>
        public class Mission
        {
            public int minKills { get; set; }
            public int maxDeaths { get; set; }
            public int numBots { get; set; }
            public int skillOfBots { get; set; }
            public int secondsAllowed { get; set; }
            public string missionTitle { get; set; }
        }

        /// <summary>
        /// Plain property bag for one ship's handling and shield values, its display name and its
        /// content file name.
        /// </summary>
        public class ShipDefinition
        {
            public int fullSpeed { get; set; }
            public float turn { get; set; }
            public int fullShield { get; set; }
            public string shipName { get; set; }
            public string shipFileName { get; set; }
        }

        public static int currentPlayField = 0;
        public static int currentLocalShipType = 0;

        // Now a few other public miscellaneous parameters

        public static int oldPlayField = 0;

        public static bool gameplayScreenActive = false;

        public static Color localPlayerColor = Color.White;

        public static bool PlannedPathsAssigned = false;
        public static int RandomPathGoalIndex = 0;

        // These lists are used in order to avoid a lot of object instantiation each frame for pathfinding.
        // Really using up a lot of RAM but saves time against GC
        public static List<MeshNode>[,] PlannedPaths = new List<MeshNode>[80,80];

        // Cached text versions of score numbers
        public static string[] stringList = new string[1001];



        #endregion


        /// <summary>
        /// Appends thirty missions whose titles carry their numbers 1 to 30. Bot counts mostly rise
        /// from 1 to 10, with the time limit and kill target set for each entry.
        /// </summary>
        public static void loadMissions()
        {
            // Example: the first mission asks for 2 kills against 1 bot of skill 3 within 120
            // seconds, and allows only 1 death.
            missionList.Add(new Mission() { minKills = 2, maxDeaths = 1, numBots =1, skillOfBots = 3, secondsAllowed = 120, missionTitle = "1) Just The Basics" });
            missionList.Add(new Mission() { minKills = 3, maxDeaths = 2, numBots =2, skillOfBots = 3, secondsAllowed = 180, missionTitle = "2) Two Enemies" });
            missionList.Add(new Mission() { minKills = 5, maxDeaths = 2, numBots =2, skillOfBots = 4, secondsAllowed = 240, missionTitle = "3) Move And Fire" });
            missionList.Add(new Mission() { minKills = 5, maxDeaths = 3, numBots =3, skillOfBots = 4, secondsAllowed = 240, missionTitle = "4) Triple Enemies" });
            missionList.Add(new Mission() { minKills = 5, maxDeaths = 3, numBots =4, skillOfBots = 4, secondsAllowed = 240, missionTitle = "5) Four Is Much More" });
            missionList.Add(new Mission() { minKills = 10, maxDeaths = 4, numBots =4, skillOfBots = 4, secondsAllowed = 300, missionTitle = "6) Tora! Tora! Tora!" });
            missionList.Add(new Mission() { minKills = 10, maxDeaths = 2, numBots =4, skillOfBots = 5, secondsAllowed = 300, missionTitle = "7) Much U Have 2 Learn" });
            missionList.Add(new Mission() { minKills = 7, maxDeaths = 2, numBots =5, skillOfBots = 4, secondsAllowed = 240, missionTitle = "8) Wow .. 5 Enemies!" });
            missionList.Add(new Mission() { minKills = 10, maxDeaths = 5, numBots =5, skillOfBots = 4, secondsAllowed = 300, missionTitle = "9) Crazy!" });
            missionList.Add(new Mission() { minKills = 8, maxDeaths = 3, numBots =6, skillOfBots = 5, secondsAllowed = 240, missionTitle = "10) Insane!" });
            missionList.Add(new Mission() { minKills = 12, maxDeaths = 6, numBots =6, skillOfBots = 5, secondsAllowed = 300, missionTitle = "11) R U Serious?" });
            missionList.Add(new Mission() { minKills = 7, maxDeaths = 5, numBots =7, skillOfBots = 4, secondsAllowed = 240, missionTitle = "12) They Will Pay!" });
            missionList.Add(new Mission() { minKills = 10, maxDeaths = 6, numBots =7, skillOfBots = 5, secondsAllowed = 280, missionTitle = "13) More Smarter!" });
            missionList.Add(new Mission() { minKills = 15, maxDeaths = 5, numBots =7, skillOfBots = 6, secondsAllowed = 360, missionTitle = "14) So Very Tough!" });
            missionList.Add(new Mission() { minKills = 7, maxDeaths = 3, numBots =8, skillOfBots = 4, secondsAllowed = 240, missionTitle = "15) Master Blaster" });
            missionList.Add(new Mission() { minKills = 10, maxDeaths = 4, numBots =8, skillOfBots = 5, secondsAllowed = 270, missionTitle = "16) Not For Wimps" });
            missionList.Add(new Mission() { minKills = 15, maxDeaths = 5, numBots =8, skillOfBots = 6, secondsAllowed = 300, missionTitle = "17) Strategy vs. Bravery" });
            missionList.Add(new Mission() { minKills = 7, maxDeaths = 3, numBots =10, skillOfBots = 3, secondsAllowed = 220, missionTitle = "18) Stay Frosty!" });
            missionList.Add(new Mission() { minKills = 10, maxDeaths = 4, numBots =10, skillOfBots = 4, secondsAllowed = 240, missionTitle = "19) Get It On!" });
            missionList.Add(new Mission() { minKills = 15, maxDeaths = 4, numBots =10, skillOfBots = 5, secondsAllowed = 300, missionTitle = "20) Let's Rock!" });
            // From here the bot counts fall back to 6 and climb again, and the time limits are
            // shorter; this entry allows only 90 seconds for 3 kills.
            missionList.Add(new Mission() { minKills = 3, maxDeaths = 2, numBots =6, skillOfBots = 5, secondsAllowed = 90, missionTitle = "21) Speed Round" });
            missionList.Add(new Mission() { minKills = 6, maxDeaths = 4, numBots =7, skillOfBots = 4, secondsAllowed = 120, missionTitle = "22) Quicker Still" });
            missionList.Add(new Mission() { minKills = 10, maxDeaths = 3, numBots =7, skillOfBots = 5, secondsAllowed = 220, missionTitle = "23) Don't Smell The Flowers!" });
            missionList.Add(new Mission() { minKills = 12, maxDeaths = 3, numBots =7, skillOfBots = 6, secondsAllowed = 240, missionTitle = "24) A Dozen Kills" });
            missionList.Add(new Mission() { minKills = 7, maxDeaths = 2, numBots =8, skillOfBots = 4, secondsAllowed = 190, missionTitle = "25) Unlucky Seven" });
            missionList.Add(new Mission() { minKills = 10, maxDeaths = 4, numBots =8, skillOfBots = 5, secondsAllowed = 240, missionTitle = "26) Ten Will Die" });
            missionList.Add(new Mission() { minKills = 15, maxDeaths = 3, numBots =8, skillOfBots = 6, secondsAllowed = 290, missionTitle = "27) Warrior" });
            missionList.Add(new Mission() { minKills = 7, maxDeaths = 2, numBots =9, skillOfBots = 3, secondsAllowed = 190, missionTitle = "28) Superstar" });
            missionList.Add(new Mission() { minKills = 10, maxDeaths = 1, numBots =10, skillOfBots = 4, secondsAllowed = 220, missionTitle = "29) Unbeatable" });
            missionList.Add(new Mission() { minKills = 15, maxDeaths = 1, numBots =10, skillOfBots = 5, secondsAllowed = 270, missionTitle = "30) Impossible" });
        }

        /// <summary>
        /// Appends three missions that reuse the first three titles but allow more deaths and add
        /// more bots. It does not clear missionList either, so its order relative to loadMissions
        /// decides the list indexes.
        /// </summary>
        public static void loadEasyMissions()
        {
            missionList.Add(new Mission() { minKills = 2, maxDeaths = 3, numBots = 2, skillOfBots = 3, secondsAllowed = 180, missionTitle = "1) Just The Basics" });
            missionList.Add(new Mission() { minKills = 4, maxDeaths = 4, numBots = 4, skillOfBots = 3, secondsAllowed = 180, missionTitle = "2) Two Enemies" });
            missionList.Add(new Mission() { minKills = 6, maxDeaths = 6, numBots = 5, skillOfBots = 4, secondsAllowed = 180, missionTitle = "3) Move And Fire"});
        }

        /// <summary>
        /// Adds sixteen lines of verse and then reverses the list in place.
        /// </summary>
        public static void definePoem()
        {
            poemList.Add("If you can keep your head when all about you");
            poemList.Add("Are losing theirs and blaming it on you");
            poemList.Add("If you can trust yourself when all men doubt you");
            poemList.Add("But make allowance for their doubting too;");
            poemList.Add("If you can dream-and not make dreams your master;");
            poemList.Add("If you can think-and not make thoughts your aim;");
            poemList.Add("If you can meet with Triumph and Disaster");
            poemList.Add("And treat those two impostors just the same;");
            poemList.Add("If you can force your heart and nerve and sinew");
            poemList.Add("To serve your turn long after they are gone,");
            poemList.Add("And so hold on when there is nothing in you");
            poemList.Add("Except the Will which says to them: 'Hold on!'");
            poemList.Add("If you can fill the unforgiving minute");
            poemList.Add("With sixty seconds' worth of distance run,");
            poemList.Add("Yours is the Earth and everything that's in it,");
            poemList.Add("And-which is more-you'll be a Man, my son!");
            // After the reverse, poemList[0] is "And-which is more-you'll be a Man, my son!" and
            // poemList[15] is the opening line.
            poemList.Reverse();
        }

        /// <summary>
        /// Builds the ten ship definitions that loadShipAndRankGraphics later reads by index. It
        /// must run first, or that loop throws ArgumentOutOfRangeException on an empty list.
        /// </summary>
        public static void defineShips()
        {

            // For ships 0 to 6, top speed rises by 5 (305 to 335) while the shield falls by 5 (125
            // to 95). Turn rates repeat the cycle 7, 6, 9 across all ten ships.
            shipList.Add(new ShipDefinition { fullSpeed = 305, turn = 7.0f, fullShield = 125, shipName = ShipNames[0], shipFileName = "ship0" });
            shipList.Add(new ShipDefinition { fullSpeed = 310, turn = 6.0f, fullShield = 120, shipName = ShipNames[1], shipFileName = "ship1" });
            shipList.Add(new ShipDefinition { fullSpeed = 315, turn = 9.0f, fullShield = 115, shipName = ShipNames[2], shipFileName = "ship2" });
            shipList.Add(new ShipDefinition { fullSpeed = 320, turn = 7.0f, fullShield = 110, shipName = ShipNames[3], shipFileName = "ship3" });
            shipList.Add(new ShipDefinition { fullSpeed = 325, turn = 6.0f, fullShield = 105, shipName = ShipNames[4], shipFileName = "ship4" });
            shipList.Add(new ShipDefinition { fullSpeed = 330, turn = 9.0f, fullShield = 100, shipName = ShipNames[5], shipFileName = "ship5" });
            shipList.Add(new ShipDefinition { fullSpeed = 335, turn = 7.0f, fullShield = 095, shipName = ShipNames[6], shipFileName = "ship6" });
            shipList.Add(new ShipDefinition { fullSpeed = 320, turn = 6.0f, fullShield = 125, shipName = ShipNames[7], shipFileName = "ship7" });
            shipList.Add(new ShipDefinition { fullSpeed = 330, turn = 9.0f, fullShield = 120, shipName = ShipNames[8], shipFileName = "ship8" });
            shipList.Add(new ShipDefinition { fullSpeed = 310, turn = 7.0f, fullShield = 115, shipName = ShipNames[9],shipFileName = "ship9" });
        }

        /// <summary>
        /// Loads every ship, weapon, rank, level-icon and red-X texture into the static arrays
        /// through the given ContentManager. It assumes shipList already holds at least ten
        /// entries.
        /// </summary>
        public static void loadShipAndRankGraphics( ContentManager contentManager)
        {
            // This code performs some distinguished splendid spadework for speedy shiprendering later on

            // First we use string handling techniques and generic collections to help specify the graphical material we will need
            string[] levelIcons = { "DeathLoopIcon", "SpacePortIcon", "RetroHeroIcon", "QuantumComputerIcon", "PrisonYardIcon", "DustBowlIcon" };
            string[] rankIconFileNames = { "0Cadet", "1PilotOfficer", "2FlyingOfficer", "3FlightLeader", "4SquadronLeader", "5WingCommander", "6Colonel", "7SpaceCommodore", "8SpaceViceMarshal", "9SpaceMarshal" }; 
            string fileNameStem = "Textures/ships/";
            // Our first graphics loader loads the remaining graphics and puts them in convenient lookup arrays ...

            // Load primary/overlay textures for each ship from its file name
            for (int index = 0; index < 10; index++)
            {
                // The asset path is the stem plus the ship's file name, so ship 3 loads
                // "Textures/ships/ship3".
                primaryShipTextures[index] = contentManager.Load<Texture2D>(fileNameStem + shipList[index].shipFileName); 
                // The overlay path adds the suffix "Overlay", so ship 3 also loads
                // "Textures/ships/ship3Overlay".
                overlayShipTextures[index] = contentManager.Load<Texture2D>(fileNameStem + shipList[index].shipFileName + "Overlay");
            }
             // and load the weapons graphics by numeric weaponry selector
            for (int index = 0; index < weaponVariations; index++)
            {
                // The switch covers cases 0 to 6 only, so on the eighth pass (index 7) no case
                // matches and weaponTextures[7] keeps its default null.
                switch (index)
                {
                    case 0: weaponTextures[index] = contentManager.Load<Texture2D>("Textures/weapons/SingleLaser"); break;
                    case 5: weaponTextures[index] = contentManager.Load<Texture2D>("Textures/weapons/Rocket"); break;
                    case 6: weaponTextures[index] = contentManager.Load<Texture2D>("Textures/weapons/Ghost"); break;
                    case 4: weaponTextures[index] = contentManager.Load<Texture2D>("Textures/weapons/TripleLaser"); break;
                    case 3: weaponTextures[index] = contentManager.Load<Texture2D>("Textures/weapons/DoubleLaser"); break;
                    case 1: weaponTextures[index] = contentManager.Load<Texture2D>("Textures/weapons/TwoWayLaser"); break;
                    case 2: weaponTextures[index] = contentManager.Load<Texture2D>("Textures/weapons/ThreeWayLaser"); break;
                }
            }

            // Now load ranks textures
            for (int index = 0; index < rankTexture.Length; index++)
            {
                // Relies on rankIconFileNames having at least as many entries as
                // rankTexture.Length; both hold ten.
                rankTexture[index] = contentManager.Load<Texture2D>("Textures/Ranks/" + rankIconFileNames[index]);
            }

            // Lastly laod the icons for planet levels, used in scoreboard.
            for (int index = 0; index < levelIconTextures.Length; index++)
            {
                // levelIcons and levelIconTextures both have six entries, so each icon name lands
                // at the same index.
                levelIconTextures[index] = contentManager.Load<Texture2D>("Textures/Icons/" + levelIcons[index]);
            }
            // Loaded once after the loops; it is a single texture, not part of any array.
            RedXTexture = contentManager.Load<Texture2D>("Textures/RedX");
        }

        /// <summary>
        /// Prepares the shared renderer and the single UI effect. basicFXRenderer must already be
        /// assigned, or the first call throws NullReferenceException.
        /// </summary>
        public static void LoadContent4UIVFX(ContentManager contentManager)
        {
            basicFXRenderer.LoadContent(contentManager);

            // The loaded asset is stored directly without DeepCopy, because only one UI effect
            // instance exists.
            UIVFX = contentManager.Load<ParticleEffect>(@"EffectLibrary/NotAvailableInTrialMode");
            UIVFX.LoadContent(contentManager);
            UIVFX.Initialise();
        }

        /// <summary>
        /// Fills every effect pool, including PowerUpVFX. Each slot loads a template effect,
        /// deep-copies it, then loads its content and initialises it.
        /// </summary>
        public static void LoadContent4LaserVFX(ContentManager contentManager)
        {
            for (int index = 0; index < LaserVFX.Length; index++)
            {
                // Sits inside the loop, so it runs 200 times. ContentManager caches assets by
                // name, so every call after the first returns the same texture.
                blankTexture = contentManager.Load<Texture2D>("Textures/graphHoriz");
                // DeepCopy matters because ContentManager returns one cached instance per asset
                // name. Without the copy, all 200 slots would share and overwrite a single effect.
                LaserVFX[index] = contentManager.Load<ParticleEffect>(@"EffectLibrary/SimpleLaserTrail").DeepCopy();
                LaserVFX[index].LoadContent(contentManager);
                LaserVFX[index].Initialise();
            }

            for (int index = 0; index < RocketVFX.Length; index++)
            {
                RocketVFX[index] = contentManager.Load<ParticleEffect>(@"EffectLibrary/RocketEngineEffect").DeepCopy();
                RocketVFX[index].LoadContent(contentManager);
                RocketVFX[index].Initialise();
            }

            for (int index = 0; index < LaserExplosionVFX.Length; index++)
            {
                LaserExplosionVFX[index] = contentManager.Load<ParticleEffect>(@"EffectLibrary/LaserExplosion").DeepCopy();
                LaserExplosionVFX[index].LoadContent(contentManager);
                LaserExplosionVFX[index].Initialise();
            }

            for (int index = 0; index < RocketExplosionVFX.Length; index++)
            {
                RocketExplosionVFX[index] = contentManager.Load<ParticleEffect>(@"EffectLibrary/RocketExplosion").DeepCopy();
                RocketExplosionVFX[index].LoadContent(contentManager);
                RocketExplosionVFX[index].Initialise();
            }

            for (int index = 0; index < MineExplosionVFX.Length; index++)
            {
                MineExplosionVFX[index] = contentManager.Load<ParticleEffect>(@"EffectLibrary/MineExplosion").DeepCopy();
                MineExplosionVFX[index].LoadContent(contentManager);
                MineExplosionVFX[index].Initialise();
            }

            for (int index = 0; index < SuperMineExplosionVFX.Length; index++)
            {
                SuperMineExplosionVFX[index] = contentManager.Load<ParticleEffect>(@"EffectLibrary/SuperMineExplosion").DeepCopy();
                SuperMineExplosionVFX[index].LoadContent(contentManager);
                SuperMineExplosionVFX[index].Initialise();
            }

            // The power-up pool gets the same load, copy and initialise steps, with ten slots.
            for (int index = 0; index < PowerUpVFX.Length; index++)
            {
                PowerUpVFX[index] = contentManager.Load<ParticleEffect>("EffectLibrary/PowerUp").DeepCopy();
                PowerUpVFX[index].LoadContent(contentManager);
                PowerUpVFX[index].Initialise();
            }
        }

        // Clever solution to search text and generate a string for all digits that match a sprite font
        public static string ConstructDigitsString(string inputString, SpriteFont font)
        {
            // Builds the output one character per input character. Each digit d maps to
            // font.Characters[d + 1] and any other character maps to a space. Example: "305"
            // yields Characters[4], Characters[1], Characters[6]. Any '9' in the input needs a
            // font with at least eleven characters.
            string outputString = "";
            int inputLengthCounter;
            char getchar;
            string charToBeInserted;
            for (inputLengthCounter=0;inputLengthCounter<inputString.Length;inputLengthCounter++)
                {
                    getchar = inputString[inputLengthCounter];
                    charToBeInserted = "";
                    // An empty input string skips the loop and returns an empty string.
                    switch (getchar)
                    {
                        case '0': { charToBeInserted = font.Characters[1].ToString(); break; }
                        case '1': { charToBeInserted = font.Characters[2].ToString(); break; }
                        case '2': { charToBeInserted = font.Characters[3].ToString(); break; }
                        case '3': { charToBeInserted = font.Characters[4].ToString(); break; }
                        case '4': { charToBeInserted = font.Characters[5].ToString(); break; }
                        case '5': { charToBeInserted = font.Characters[6].ToString(); break; }
                        case '6': { charToBeInserted = font.Characters[7].ToString(); break; }
                        case '7': { charToBeInserted = font.Characters[8].ToString(); break; }
                        case '8': { charToBeInserted = font.Characters[9].ToString(); break; }
                        case '9': { charToBeInserted = font.Characters[10].ToString(); break; }
                        // Non-digits such as '-' or '.' become a space, so the output always has
                        // the same length as the input.
                        default: { charToBeInserted = " "; break; }
                    }
                    // Inserting at the current length appends the new character to the end of the
                    // string.
                    outputString = outputString.Insert(outputString.Length, charToBeInserted);
                }
            return outputString;
        }

        // This neat work around comes from the XNA forums and allows me to visualise the animation of the planned path ...
        // Draw a line from player to nearby client or even any random path!
        public static void DrawLine(Texture2D blankTexture, SpriteBatch sb, Vector2 start, Vector2 end, Color color)
        {
            // Draws a line by stretching the texture into a rectangle as long as the segment and 6
            // pixels thick. The rectangle is then rotated about its top-left corner, which sits at
            // start.
            Vector2 edge = end - start;
            // Atan2 gives the segment's angle in radians. Example: start (0,0) and end (3,4) give
            // a width of 5 and an angle of about 0.927.
            float angle =(float)Math.Atan2(edge.Y, edge.X);

            // The width is truncated to int, so a segment shorter than one pixel gets width 0 and
            // draws nothing.
            sb.Draw(blankTexture,
                new Rectangle((int)start.X,
                              (int)start.Y,
                               (int)edge.Length(), 6),
                               null, color,
                               angle,
                               new Vector2(0, 0), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Returns true when the point lies within 750 units of World.LocalScreenPosition offset by
        /// (640, 360), or always when OverviewEnabled is set.
        /// </summary>
        public static bool IsOnScreen(Vector2 location)
        {
            // The distance is computed even when OverviewEnabled is set; the early return only
            // skips its use.
            bool nearby = Vector2.Distance(location, World.LocalScreenPosition + new Vector2(640, 360)) < 750;
            // With OverviewEnabled on, every location counts as on screen, whatever its distance.
            if (OverviewEnabled) return true;
            else return nearby;
        }

        public static Vector2 CameraPosition;

        /// <summary>
        /// Fills stringList so score text for values 0 to 1000 can be read from the array instead
        /// of formatted again.
        /// </summary>
        public static void GenerateStringList()
        {
            // This fills the array with text versions of all reasonable score numbers
            for (int loop = 0; loop < 1001; loop++)
            {
                // The loop bound 1001 equals the array length. After this call stringList[n] holds
                // n's text for n from 0 to 1000, and a larger index throws
                // IndexOutOfRangeException.
                stringList[loop] = loop.ToString();
            }
        }
    }

    /// <summary>
    /// A positioned piece of text with a color. scoreSharingEvents keeps a list of these.
    /// </summary>
    public class Text
    {
        public Vector2 Pos;
        public string Str;
        /// <summary>
        /// Defaults to white, because the constructor sets only the position and the string.
        /// </summary>
        public Color Color = Color.White;

        /// <summary>
        /// Stores the given position and string as they are, with no checks, so a null string is
        /// kept as null.
        /// </summary>
        public Text(Vector2 p, string s)
        {
            Pos = p;
            Str = s;
        }

    }
}
