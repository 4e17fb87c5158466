#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
#endregion

namespace DalvaVo
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for a more complicated transition
    /// (such as switching from one game mode to another in driveaway) we need to
    /// first transition off the currently active screens, then once that is complete
    /// load and transition on the new ones.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        bool loadingIsSlow;
        /// <summary>
        /// Set in Draw and acted on in the next Update, so at least one frame is drawn after the
        /// other screens leave.
        /// </summary>
        bool otherScreensAreGone;

        GameScreen[] screensToLoad;

        /// <summary>
        /// The screens left once the others are gone: the kept ones and this one.
        /// </summary>
        int screensLeft = 4;

        Texture2D tagLineTexture;
        Texture2D sweepTexture;
        Texture2D BGTexture;
        Texture2D glassTexture;


        #endregion

        #region Load

        /// <summary>
        /// Three header pieces, loaded by the suffixes 0 to 2.
        /// </summary>
        private Texture2D[] titleTexture = new Texture2D[3];

        public override void LoadContent()
        {

            // Load content_
            glassTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Powerups/powerupBubble");
            sweepTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/busySweep2");
            BGTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Headers/LoadingBG");

            for (int i = 0; i < 3; i++)
            {
                string textureString = @"Textures/Headers/EnteringDangerZoneHeader" + i;
                titleTexture[i] = ScreenManager.Game.Content.Load<Texture2D>(textureString);
            }

            base.LoadContent();


        }

        #endregion



        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            // The 2.2 s transition-on drives the header slide and the text fade.
            TransitionOnTime = TimeSpan.FromSeconds(2.2);
            TransitionOffTime = TimeSpan.FromSeconds(21.5);
        }

        #region HandleInput

        #region PreDrive

        /// <summary>
        /// Every screen but the first in the list is told to exit. With an empty list the loop body
        /// never runs, so the [0] lookup is never made.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
             params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                if (screen != screenManager.GetScreens()[0])
                    screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);
            loadingScreen.screensLeft = 2;

            screenManager.AddScreen(loadingScreen);
        }


        /// <summary>
        /// Variant of the above method for loading the non-games mode screens
        /// 
        /// 
        /// 
        /// </summary>
        public static void LoadButKeep(ScreenManager screenManager, bool loadingIsSlow,
                        params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                if (screen != screenManager.GetScreens()[0] && screen != screenManager.GetScreens()[1] && screen != screenManager.GetScreens()[2])//don;t tell stats or sound screen to exit
                    screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);

            screenManager.AddScreen(loadingScreen);
        }

        #endregion


        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                // The screen removes itself before adding the new ones. Null entries in
                // screensToLoad are skipped.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen);
                    }
                }

                // Once the load has finished, we use ResetElapsedTime to tell
                // the game's timing mechanism that we have just finished a very
                // long frame, and that it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == screensLeft))
            {
                otherScreensAreGone = true;
            }

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 textTitlePosition = new Vector2(viewportSize.X / 2, viewportSize.Y * 0.08f);

            // Squaring eases the motion: a TransitionPosition of 0.5 gives 0.25.
            float titleTextAnim = (float)Math.Pow(TransitionPosition, 2);
            if (ScreenState == ScreenState.TransitionOn)
                textTitlePosition.Y += titleTextAnim * 256;
            else
                textTitlePosition.Y += titleTextAnim * 512;

            Vector2 textSmallTitlePosition = new Vector2(-850, viewportSize.Y * 0.01f);
            textSmallTitlePosition.X = -200 + titleTextAnim * 2556;

            Color textColor = Color.White;

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (loadingIsSlow)
            {
                SpriteBatch batch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;

                Vector2 textPosition = viewportSize / 2;
                textPosition.Y += 50;

                Color subTitleTextColor = Color.Orange;
                // The "Get Ready.." text fades with the transition.
                subTitleTextColor.A = TransitionAlpha;


                batch.Begin();



                // The sweep turns at 9 rad per second, about 1.4 turns a second. The text bobs ±6
                // px with a period of about 2.1 s.
                float angleAnimAmount = (float)gameTime.TotalGameTime.TotalSeconds * 9.0f;
                float floatAmount = (float)Math.Sin(angleAnimAmount / 3.0) * 6;
                float zoomScreen = 1.4f;

                // The glow is centred 135 px below mid-screen. The spinner sits 80 px right of and
                // 60 px below it.
                Vector2 markerGlowPos = new Vector2(textPosition.X, textPosition.Y + 85);
                Vector2 OBJspriteposition = new Vector2(textPosition.X + 80, markerGlowPos.Y + 60);

                Vector2 spriteOrigin = new Vector2(sweepTexture.Width / 2, sweepTexture.Height / 2);

                Vector2 BGOrigin = new Vector2(0, 0);

                // Used as the origin below, so the background is centred on the glow position.
                Vector2 BGspriteOrigin = new Vector2(BGTexture.Width / 2, BGTexture.Height / 2);
                Vector2 GlassSpriteorg = new Vector2(glassTexture.Width / 2, glassTexture.Height / 2);


                int titleOffset = 300;

                // Each header piece moves by a different factor of the transition (856, 1056,
                // 1556), so they spread apart as it changes. At 0.25 their X values are 514, 604
                // and 769.
                textSmallTitlePosition.X = titleOffset + titleTextAnim * 856;

                batch.Draw(titleTexture[0], textSmallTitlePosition, null, Color.White,
                            0,
                            Vector2.Zero,
                            0.7f,
                            SpriteEffects.None,
                                        0f);



                textSmallTitlePosition.X = titleOffset + titleTextAnim * 1056;
                // The pieces stack 54 and 63 px apart and grow from 0.7 to 0.9 scale.
                textSmallTitlePosition.Y = textSmallTitlePosition.Y + 54;
                textSmallTitlePosition.X = textSmallTitlePosition.X + (40);

                batch.Draw(titleTexture[1], textSmallTitlePosition, null, Color.White,
                            0,
                            Vector2.Zero,
                            0.8f,
                            SpriteEffects.None,
                                        0f);

                textSmallTitlePosition.X = titleOffset + titleTextAnim * 1556;
                textSmallTitlePosition.Y = textSmallTitlePosition.Y + 63;
                textSmallTitlePosition.X = textSmallTitlePosition.X + 80;

                batch.Draw(titleTexture[2], textSmallTitlePosition, null, Color.White,
                                        0,
                                        Vector2.Zero,
                                        0.9f,
                                        SpriteEffects.None,
                                                    0f);

                batch.Draw(BGTexture, markerGlowPos, null, Color.White,
                                     0,
                                     BGspriteOrigin,
                                     1,
                                     SpriteEffects.None,
                                                 0f);

                batch.Draw(sweepTexture, OBJspriteposition, null, Color.White,
                                    angleAnimAmount,
                                    spriteOrigin,
                                    0.64f,
                                    SpriteEffects.None,
                                                0f);

                // The glass is drawn over the spinner at 60% opacity, sharing its centre.
                batch.Draw(glassTexture, OBJspriteposition, null, Color.White * 0.6f,
                                   0,
                                    GlassSpriteorg,
                                   1.8f,
                                   SpriteEffects.None,
                                               0f);

                Vector2 origin = new Vector2(0, font.LineSpacing / 2);

                Vector2 textSize = font.MeasureString("Get Ready..");
                // The half-width is scaled by the 1.4 zoom so the enlarged text stays centred. The
                // origin puts Y at the text's vertical middle.
                textPosition.X = viewportSize.X / 2 - (textSize.X / 2.0f) * zoomScreen; //center

                textPosition.Y = markerGlowPos.Y - 120;
                textPosition.Y += floatAmount;

                // This is the same SpriteBatch as batch, so it draws inside the open Begin/End.
                ScreenManager.SpriteBatch.DrawString(
                            ScreenManager.Font, "Get Ready..",
                            textPosition, subTitleTextColor,
                            0f, origin, zoomScreen,
                            SpriteEffects.None, 0f);

                batch.End();
            }
        }

        #endregion
    }
}
