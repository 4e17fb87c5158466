using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Highscores2;

namespace DalvaVo
{
    /// <summary>
    /// The game: sets up the rules, the sound, the gamer services and the storage, then hands
    /// over to the screens, starting with the splash.
    /// </summary>
    public class DalvaVo : Game
    {
        public static GraphicsDeviceManager graphics;
        public static AchievementManager _achievementManager;

        ScreenManager screenManager;

        public DalvaVo()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            // Rooted at the program's folder, as AudioManager lists the sound files through
            // System.IO.
            Content.RootDirectory = Path.Combine(AppContext.BaseDirectory, "Content");

            WorldRules.defineShips();
            WorldRules.loadMissions();
            WorldRules.GenerateStringList();

            GamerServicesComponent gamerServices = new GamerServicesComponent(this);
            Components.Add(gamerServices);

            screenManager = new ScreenManager(this);
            Components.Add(screenManager);

            _achievementManager = new AchievementManager();
            _achievementManager.AchievementUnlocked += AchievementUnlocked;

            // Highscores2 keeps its records on the same storage device as the achievements.
            Storage.Instance.GamerServices = gamerServices;
            Storage.Instance.StorageDeviceNeeded += StorageDeviceNeeded;
            foreach (string gametype in HighScoreScreen.gametypes)
                Storage.Instance.AddGameType(gametype);
            Storage.Instance.StartLoading();
            XnaNetwork.Instance.Start(this);

            screenManager.AddScreen(new BackgroundScreen());
            screenManager.AddScreen(new SplashMenuScreen());
        }

        protected override void Initialize()
        {
            // Before the screens load their content: the splash starts the music.
            AudioManager.Initialize(this, new DirectoryInfo(Content.RootDirectory + "/audio/wav"));

            base.Initialize();
        }

        void StorageDeviceNeeded(object sender, EventArgs e)
        {
            if (!WorldRules.storageDeviceRequested)
            {
                WorldRules.storageDeviceRequested = true;
                StorageDevice.BeginShowSelector(StorageDeviceSelected, null);
            }
        }

        void StorageDeviceSelected(IAsyncResult result)
        {
            WorldRules.storageDevice = StorageDevice.EndShowSelector(result);
            Storage.Instance.SetDevice(WorldRules.storageDevice);
        }

        void AchievementUnlocked(object sender, AchievementEventArg e)
        {
            screenManager.AddScreen(new InPlayMessageScreen(e.Data.Message, PopupScreenType.Awardment, 0.2f, 3f));
        }

        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
    }
}
