/*
 * Shows a title splash with one "Press Start" entry, and selecting it or cancelling leaves for
 * MainMenuScreen. The constructor decides at random whether the poem is shown, and that flag then
 * picks the music in LoadContent, the menu offset in Update and the drawing path in Draw.
 * LoadContent starts the timer, Update advances it while the Guide is hidden, and Draw reads it to
 * fade the headers in or to scroll the poem. Draw also records whichever gamepad holds A or Start
 * as WorldRules.controllingPlayer, which SinglePlayMenuScreen reads when it looks up the signed-in
 * gamer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Net = Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using GameStateManagement;

namespace DalvaVo
{
    class SplashMenuScreen : MenuScreen
    {
        #region NetworkPlayMenu private

        Texture2D titleTexture;
        Texture2D tagLineTexture;


        enum SplashMenuState
        {
            Empty,
            SignedOut,
            SignedInLocal,
            SignedInLive
        }

        #endregion
        IAsyncResult result;
        bool showPoem = false;
        Random rndGen;
        #region Initialization
        public SplashMenuScreen()
        {
            showPoem = false;
            rndGen = new Random();
            // Next(100) returns 0 to 99, so the poem is shown only for 96 to 99, four chances in a
            // hundred.
            if (rndGen.Next(100) > 95) showPoem = true;
            // Called before any Draw, which reads WorldRules.poemList when the poem is shown.
            WorldRules.definePoem();
            TransitionOnTime = TimeSpan.FromSeconds(1.2);
            TransitionOffTime = TimeSpan.FromSeconds(.6); 
            // Leaves exactly one entry; OnSelectEntry ignores the index and always cancels.
            MenuEntries.Clear();
            MenuEntries.Add("Press Start");
        }


        
        /// <summary>
        /// Load the SplashMenuScreen.
        /// </summary>

        public override void LoadContent()
        {
            // The elapsed duration of this timer drives both the fade-in and the poem's timing in
            // Draw.
            timer.Start(95);
            titleTexture = ScreenManager.Game.Content.Load<Texture2D>(
                "Textures/Headers/GameNameHeader01");
            tagLineTexture = ScreenManager.Game.Content.Load<Texture2D>(
                "Textures/Headers/GameTagline01");
            // Only loads the ship and rank graphics when the first slot is still null, so coming
            // back to this screen does not load them again.
            if(WorldRules.primaryShipTextures[0] == null)WorldRules.loadShipAndRankGraphics(ScreenManager.Content);
            int sX = ScreenManager.GraphicsDevice.Viewport.Width;
            int sY = ScreenManager.GraphicsDevice.Viewport.Height;
            
            if (showPoem)
            {
                AudioManager.PlayPoem();
            }
            
            else
            {
                AudioManager.PlayMenuMusic();
            }

            base.LoadContent();
        }
        Timer timer = new Timer();

        protected override void OnCancel()
        {
            // Selecting and cancelling both land here, and without this guard a second press
            // during the exit transition would add another MainMenuScreen.
            if (!IsExiting)
            {
                ExitScreen();
                // Stops whichever track LoadContent started, poem or menu music.
                MediaPlayer.Stop();
                ScreenManager.AddScreen(new MainMenuScreen());
                WorldRules.ShowTrailer = true;
                // In trial mode the loaded high score data is cleared before saving is started.
                if (Guide.IsTrialMode)
                {
                    Highscores2.Storage.Instance.ClearLoaded();
                    Highscores2.Storage.Instance.StartSaving();
                }
            }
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
            if (timer.IsActive)
            {
                // The timer does not advance while the Guide is open, so the fade and the poem
                // pause under it.
                if (!Guide.IsVisible)
                    timer.Update(gameTime);
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Set after base.Update, so in poem mode the entry is drawn with an offset of 160.
            if (showPoem)
                menuYOffset = 160;
        }

        #endregion


        #region Handle Input

        // Event handler for selecting a menu entry at given index.
        
        protected override void OnSelectEntry(int entryIndex)
        {
            OnCancel();

        }

        #endregion

        /// <summary>
        /// Draw the SplashMenuScreen.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game timing state.</param>
        /// 
        #region Draw
        public override void Draw(GameTime gameTime)
        {
            //Set controlling player
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                // Every pad is polled each frame and the last one in loop order wins, so if pads
                // Two and Three both hold A, Three becomes the controlling player.
                GamePadState gp = GamePad.GetState(i);
                if (gp.IsButtonDown(Buttons.A) || gp.IsButtonDown(Buttons.Start))
                {
                    WorldRules.controllingPlayer = i;
                }
            }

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
            // Centres the texture horizontally: on a 1280 wide viewport a 600 wide texture starts
            // at x 340.
            Vector2 titleOrigin = new Vector2((viewportSize.X - titleTexture.Width) / 2, 
                (viewportSize.Y*.115f));
            Vector2 taglineOrigin = new Vector2((viewportSize.X - tagLineTexture.Width) / 2,
                (viewportSize.Y * .76f));
            // With the poem the tagline sits at 66% of the screen height instead of 76%.
            if (showPoem)
                taglineOrigin = new Vector2((viewportSize.X - tagLineTexture.Width) / 2,
                (viewportSize.Y * .66f));
            // transitionOffset is TransitionPosition squared, so during a transition the title
            // moves up and the tagline moves down by up to 256 pixels, slowly at first.
            titleOrigin.Y -= transitionOffset * 256;

            taglineOrigin.Y += transitionOffset * 256;
            // Tint the text gradually during transitions
                       
            Color color = Color.White;
            

            ScreenManager.SpriteBatch.Begin();
            if (!showPoem)
            {
                // Fade-in scales the colour by a tenth of the duration: at 5 it is half strength,
                // and from 10 on the branch below draws it at full TransitionAlpha.
                if (timer.CurrentDuration < 10)
                {
                    ScreenManager.SpriteBatch.Draw(titleTexture, titleOrigin, new Color(color.R, color.G, color.B, TransitionAlpha) * .1f * (float)timer.CurrentDuration);
                    ScreenManager.SpriteBatch.Draw(tagLineTexture, taglineOrigin, new Color(color.R, color.G, color.B, TransitionAlpha) * .1f * (float)timer.CurrentDuration);
                }

                else
                {
                    ScreenManager.SpriteBatch.Draw(titleTexture, titleOrigin, new Color(color.R, color.G, color.B, TransitionAlpha));
                    ScreenManager.SpriteBatch.Draw(tagLineTexture, taglineOrigin, new Color(color.R, color.G, color.B, TransitionAlpha));
                }
            }
            else if (showPoem)
            {
                // Until the duration passes 58.7 the poem is drawn in place of the headers.
                if (timer.CurrentDuration > 58.7f)
                {
                    ScreenManager.SpriteBatch.Draw(titleTexture, titleOrigin, new Color(color.R, color.G, color.B, TransitionAlpha));
                    ScreenManager.SpriteBatch.Draw(tagLineTexture, taglineOrigin, new Color(color.R, color.G, color.B, TransitionAlpha));
                }

                else
                    drawZoomingText(ScreenManager.SpriteBatch, ScreenManager.Font, timer.PercentComplete, WorldRules.poemList);
            }
            ScreenManager.SpriteBatch.End();
            base.Draw(gameTime);
        }

        private void drawZoomingText(SpriteBatch spriteBatch, SpriteFont font, float percentComplete, List<string> lines)
        {
            // sizeFactor grows linearly as .29 + 1.56 times percentComplete, so every line grows
            // and rises together as the poem plays.
            float sizeFactor = .29f;
            float fontScale = 0.7f;
            float diff = fontScale / 9;
            sizeFactor+= (.12f*percentComplete*13);
            int lineNum = 0;

            Vector2 lineSize, lineBasePos;
            foreach (string line in lines)
            {
                lineNum++;
                // Each line is .7/9 larger than the one before it, so the first line uses about
                // .778 and later lines are larger and placed higher.
                fontScale += diff;
                lineSize = font.MeasureString(line);
                // With percentComplete at 0 the first line's y is height + 300 - .778 * .29 * 950,
                // which is height + 86, below the screen. It climbs into view as sizeFactor grows.
                lineBasePos = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2,
                    ScreenManager.GraphicsDevice.Viewport.Height + 300 - (fontScale * sizeFactor) * 950);
              
                // Brightness is (lineNum/count) squared plus percentComplete * 95/60, so later
                // lines start brighter and all lines brighten as the poem plays. The centre origin
                // keeps each line centred and makes it scale about its middle.
                spriteBatch.DrawString(font, line, lineBasePos, Color.Yellow * ((float)Math.Pow((double)lineNum / (double)lines.Count, 2) + percentComplete*95f/60)
                    , 0, new Vector2(lineSize.X / 2, lineSize.Y / 2), fontScale * sizeFactor, SpriteEffects.None, 0);

            }
        }

        private void drawNormalText(SpriteBatch spriteBatch, SpriteFont font, float percentComplete, List<string> lines)
        {
            float sizeFactor = .29f;
            float fontScale = 1f;
            float diff = fontScale / 9;
            sizeFactor += (.12f * percentComplete * 15);
            int lineNum = 0;

            Vector2 lineSize, lineBasePos;
            foreach (string line in lines)
            {
                lineNum++;
                lineSize = font.MeasureString(line);
                lineBasePos = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2,
                    60 * lineNum);

                spriteBatch.DrawString(font, line, lineBasePos, Color.Yellow,
                    0, new Vector2(lineSize.X / 2, lineSize.Y / 2), fontScale, SpriteEffects.None, 0);

            }
        }

        #endregion
    }
}
