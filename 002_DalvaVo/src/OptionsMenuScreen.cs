#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace DalvaVo
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    internal class OptionsMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// This enum is used to keep track of the four possible states
        /// for this menu:
        /// </summary>
        enum OptionsMenuState
        {
            Empty,
            SignedOut,
            SignedInLocal,
            SignedInLive
        }
        /// <summary>
        /// Starts as Empty, which Update never assigns, so the first Update always differs and
        /// builds the menu entries.
        /// </summary>
        private OptionsMenuState state = OptionsMenuState.Empty;

        // textures

        /// <summary>
        /// Texture shown on full start screen
        /// </summary>
        private Texture2D titleTexture;

        /// <summary>
        /// Texture shown on limited start screen
        /// </summary>
        private Texture2D trialTagLineTexture;

        /// <summary>
        /// Texture shown on full start screen
        /// </summary>
        private Texture2D fullTagLineTexture;

        /// <summary>
        /// Button textures
        /// </summary>
        private Texture2D exitTexture,
            LBRBTexture;

        private static string[] selectMode =
        { "Don't Change", "Sequence", "Random" };

        private static string[] layoutSourceNames =
        { "Main Layouts", "Saved Layouts", "Bonus Layouts" };

        private static bool moveTimerOn;
        private static int startingLayout, layoutChangeMode, layoutSource;
        private static int startingTileset, tilesetChangeMode;
        private static float mouseSpeed,
            musicVolume,
            sfxVolume;
        private static int displayMusicVolume,
            displaySFXVolume;

        #endregion

        #region Initialization

        /// <summary>
        /// Reads the current settings from WorldRules.
        /// </summary>
        static OptionsMenuScreen()
        {
            // A static constructor runs once per app domain, so these copies are taken from
            // WorldRules only the first time the type is used. Later screens reuse the cached
            // statics rather than re-reading WorldRules.
            moveTimerOn = WorldRules.moveTimerOn;
            startingLayout = WorldRules.startingLayout;
            layoutChangeMode = WorldRules.layoutChangeMode;
            layoutSource = WorldRules.layoutSource;
            startingTileset = WorldRules.startingTileset;
            tilesetChangeMode = WorldRules.tilesetChangeMode;
            mouseSpeed = WorldRules.mouseSpeed;
            musicVolume = WorldRules.MusicVolume;
            sfxVolume = WorldRules.SFXVolume;

            // The menu shows volume in tenths as a whole number. For example, 0.7 shows as 7. The
            // cast truncates rather than rounds.
            displayMusicVolume = (int)(WorldRules.MusicVolume * 10);
            displaySFXVolume  = (int)(WorldRules.SFXVolume * 10);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsMenuScreen()
        {
            // Transition times come from WorldRules, so every menu screen shares the same timing.
            TransitionOnTime = TimeSpan.FromSeconds(WorldRules.menuTransOnTime);
            TransitionOffTime = TimeSpan.FromSeconds(WorldRules.menuTransOffTime);
        }

        /// <summary>
        /// Fills in the latest values for the options screen menu text.
        /// </summary>
        void SetMenuEntryText()
        {
        }


        /// <summary>
        /// Load graphics content for the options menu.
        /// </summary>
        public override void LoadContent()
        {
            // Load textures
            titleTexture = ScreenManager.Game.Content.Load <Texture2D >("Textures/Headers/OptionsHeader01");

            exitTexture = ScreenManager.Game.Content.Load<Texture2D>("BEXIT");

            int iWidth = ScreenManager.GraphicsDevice.Viewport.Width;
            int iHeight = ScreenManager.GraphicsDevice.Viewport.Height;


            // The offsets are assigned before base.LoadContent runs. A negative Y moves the
            // entries 230 pixels up.
            menuXOffset = 0;
            menuYOffset = -230;


            base.LoadContent();
        }

        #endregion

        #region State Monitoring

        /// <summary>
        /// The selected game state
        /// </summary>
        private OptionsMenuState State
        {
            get { return state; }
            set
            {
                // Update assigns State every frame. This early return means the entries are
                // rebuilt only when the sign-in state actually changes.
                if (state == value)
                    return;

                state = value;
                if (MenuEntries != null)
                {
                    // Exactly two entries exist after this. OnSelectEntry writes to indexes 0 and
                    // 1 and relies on them.
                    MenuEntries.Clear();
                    MenuEntries.Add("Music Volume: " + displayMusicVolume);
                    MenuEntries.Add("SFX Volume: " + displaySFXVolume);
                }
                
                    
            }
        }

        #endregion

        #region XNA Storage Methods
        /// <summary>
        /// Helper for opening a storage device for the game.  This shows the
        /// device selector to the user if necessary.
        /// </summary>
        private static StorageContainer OpenContainer(
                                                      StorageDevice storageDevice, string saveGameName)
        {
            // Open a storage container
            IAsyncResult result = storageDevice.BeginOpenContainer(
                saveGameName, null, null);

            // Wait for the WaitHandle to become signaled.
            result.AsyncWaitHandle.WaitOne();

            // WaitOne blocks the calling thread until the container open completes, so
            // EndOpenContainer does not block again here.
            StorageContainer container = storageDevice.EndOpenContainer(result);

            // Close the wait handle.
            result.AsyncWaitHandle.Close();

            return container;
        }

        /// <summary>
        /// Handle storage load start.
        /// </summary>
        static void LoadGameSettings(StorageDevice device)
        {
        }

        /// <summary>
        /// Handle storage save end.
        /// </summary>
        private static void SaveGameSettings(StorageDevice device)
        {
        }

        #region User Interface

        /// <summary>
        /// Event handler for when the user cancels the menu.
        /// </summary>
        protected override void OnCancel()
        {
            // The guard keeps settings from being written twice if cancel is pressed again while
            // the screen transitions off.
            if (!IsExiting)
            {
                // Settings are copied to WorldRules before the exit starts.
                OutputSelections();
                ExitScreen();
                
            }
            
        }

        protected void GoBack()
        {
            ScreenManager.RemoveScreen(this);

            ExitScreen();
        }

        #endregion
        #endregion
        #region Handle Input

        /// <summary>
        /// Exits the game.
        /// </summary>
        private void ExitMessageBoxAccepted(object sender, EventArgs e)
        {
            // "Are you sure you want to exit?" message box yes response.
            ScreenManager.Game.Exit();
        }
        #endregion

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
            bool coveredByOtherScreen)
        {
            #region State Determination
            bool signedInToLive = false;
            // Any one gamer signed in to Live makes the state SignedInLive. Local-only profiles
            // give SignedInLocal, and none gives SignedOut.
            if (SignedInGamer.SignedInGamers.Count > 0)
            {
                // A player is logged in, but are they silver or gold?
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.IsSignedInToLive)
                    {
                        signedInToLive = true;
                        break;
                    }
                }

                State = signedInToLive ? (OptionsMenuState.SignedInLive) :
                    (OptionsMenuState.SignedInLocal);
            }
            else
            {
                State = OptionsMenuState.SignedOut;
            }
            #endregion
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Event handler for when an option entry is selected.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
                switch (entryIndex)
                {
                   
                    case 0:   // music volume
                        // Each press steps up by 0.1 and wraps back to 0 past the top, so the
                        // entry cycles 0, 1 … 10, 0.
                        ChangeMusicVolume(.1f);
                        MenuEntries[0] = "Music Volume: " + displayMusicVolume;
                        break;
                    case 1:   // sfx volume
                        ChangeSFXVolume(.1f);
                        MenuEntries[1] = "SFX Volume: " + displaySFXVolume;
                        break;
                    case 2:   // exit
                        break;
                   
                }

                // Both labels are rewritten after every selection, including the no-op index 2.
                MenuEntries[0] = "Music Volume: " + displayMusicVolume;
                MenuEntries[1] = "SFX Volume: " + displaySFXVolume;
            
        } // event handler--on select entry

        #region Streamline of Input-related stuff
        private void ToggleTimedPlay()
        {
            moveTimerOn = !moveTimerOn;
        }

        private void DoSomeThing()
        {
            
        }

        /// <summary>
        /// Change the volume of the music
        /// </summary>
        private void ChangeMusicVolume(float change)
        {
            // Going above 1 wraps to 0 instead of clamping, so a single button can cycle through
            // every level. From 1.0, the next press gives 0; the rounding lets ten steps of 0.1
            // reach 1.
            if (Math.Round(musicVolume + change, 3) > 1f)
                musicVolume = 0f;
            else
                 musicVolume = MathHelper.Clamp(musicVolume + change, 0f, 1f); 

            // The music takes the new volume at once, before the screen closes.
            AudioManager.SetMusicVolume(musicVolume);
            displayMusicVolume = (int) (musicVolume*10);
        }

        private void ChangeMouseSpeed(float change)
        {
            // Mouse speed stays between 2 and 6 inclusive.
            mouseSpeed = MathHelper.Clamp(mouseSpeed + change, 2, 6);
        }

        private void ChangeSFXVolume(float change)
        {
            if (Math.Round(sfxVolume + change, 3) > 1f)
                sfxVolume = 0f;
            else
                 sfxVolume = MathHelper.Clamp(sfxVolume + change, 0f, 1f); 

            WorldRules.SFXVolume = sfxVolume;
            displaySFXVolume = (int) (sfxVolume*10); 
        }

        /// <summary>
        /// Scale music volume to six step
        /// </summary>
        private int CorrectedVolume(float musicVolume)
        {

            // Truncates to six steps from 0 to 5. For example, 0.5 gives 2 and 1.0 gives 5.
            return (int)(musicVolume * 5);
        }

        /// <summary>
        /// Send option settings to WorldRules
        /// </summary>
        private void OutputSelections ()
        {           
                // Volumes were already pushed on each change. The rest are pushed only here, on
                // cancel.
                WorldRules.moveTimerOn = moveTimerOn;
                WorldRules.startingLayout = startingLayout;
                WorldRules.layoutChangeMode = layoutChangeMode;
                WorldRules.layoutSource = layoutSource;
                WorldRules.startingTileset = startingTileset;
                WorldRules.tilesetChangeMode = tilesetChangeMode;
                WorldRules.mouseSpeed = mouseSpeed;
                WorldRules.MusicVolume = musicVolume;
                WorldRules.SFXVolume = sfxVolume;
        }
        #endregion

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 titlePosition = new Vector2(viewportSize.X / 2, viewportSize.Y * 0.12f);
            // Squaring TransitionPosition eases the motion. At 0.5 the offset is 0.25, which is 64
            // px while transitioning on.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                titlePosition.Y += transitionOffset * 256;
            else
                titlePosition.Y += transitionOffset * 512;  // off bottom of screen.

            var tagLineTexture = Guide.IsTrialMode ? trialTagLineTexture : fullTagLineTexture;


            // Centres the header horizontally. It then slides up by the transition offset.
            var headerPosition = new Vector2((viewportSize.X - titleTexture.Width) / 2,
                                              viewportSize.Y * 0.055f);
            headerPosition.Y -= transitionOffset * 256;

            // Turns the byte-range TransitionAlpha into a 0–1 multiplier for fading colours.
            float alpha = TransitionAlpha / 255.0f;
            Color UIColor = Color.White;
            Color UIAlphaColor = UIColor * alpha;
            ScreenManager.SpriteBatch.Begin();

            ScreenManager.SpriteBatch.Draw(titleTexture, headerPosition, UIAlphaColor);
            // The exit button sits at a fixed x of 1030 and follows the header's vertical slide.
            ScreenManager.SpriteBatch.Draw(exitTexture, new Vector2(1030, headerPosition.Y), UIAlphaColor);

            ScreenManager.SpriteBatch.End();
            // Then draw the actual menu entries
            base.Draw(gameTime);
        }
    } // OptionsMenu class
} // namespace DalvaVo
