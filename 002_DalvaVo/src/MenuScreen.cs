using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DalvaVo
{
    /// <summary>
    ///  Base class for screens that contain a menu of options.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        /// <summary>
        /// Receives the wrapped index of the highlighted entry when select is pressed.
        /// </summary>
        protected abstract void OnSelectEntry(int entryIndex);
        protected abstract void OnCancel();

        protected IList<string> MenuEntries
        {
            get { return menuEntries; }
        }

        /// <summary>
        /// Draw and the wrap checks read Count every frame, so derived screens may replace entries
        /// at any time.
        /// </summary>
        private List<string> menuEntries = new List<string>();     // Holds all the menuEntries

        #region selectedEntry holder

        private int selectedEntry = 0;      // Tracks current menu entry

        #endregion


        public int menuXOffset      = 0;    // Holds the menu offset - Could be used to shift whole menu.
        public int menuYOffset      = 0;    // Works like menuXOffset

        public Color menuBaseColor  = Color.Gray;   // Colors for the selected/unselected entries
        public Color menuSelectedColor = Color.LightBlue;   // Selected


        protected MenuScreen()
        {
            // Transition on/off delay default.
            TransitionOnTime = TimeSpan.FromSeconds(1);
            TransitionOffTime = TimeSpan.FromSeconds(1);
        }


        public override void HandleInput(InputState input)
        {
            // Up and Down menu entry callers. Ignore all other input
            // Defined in an InputState class
            // Entries may have been replaced by a shorter list: wrap as a move down would.
            if (selectedEntry >= menuEntries.Count)
                selectedEntry = 0;

            if (input.MenuUp)
            {
                // Wraps to the last entry. With an empty list this leaves selectedEntry at -1.
                selectedEntry--;

                // uses the menuEntries array to determine when to cycle entries.
                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;

                AudioManager.PlaySoundEffect("XMenuMove");
            }

            if (input.MenuDown)
            {
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
                AudioManager.PlaySoundEffect("XMenuMove");
            }

            // Select is checked before cancel, so a frame that reports both only selects.
            if (input.MenuSelect)
            {
                AudioManager.PlaySoundEffect("MenuSelect01");   // Plays it in all menuscreens.
                OnSelectEntry(selectedEntry);   // Calls endmenu option
            }
            else if (input.MenuCancel)
            {
                OnCancel();
            }
        }


        /// <summary>
        /// Draws a header centred at the top of the screen; it slides up while the screen
        /// transitions.
        /// </summary>
        protected void DrawHeader(Texture2D header)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            Vector2 headerPosition = new Vector2((viewport.Width - header.Width) / 2f, viewport.Height * 0.045f - transitionOffset * 256);

            ScreenManager.SpriteBatch.Begin();
            ScreenManager.SpriteBatch.Draw(header, headerPosition, Color.White * (TransitionAlpha / 255f));
            ScreenManager.SpriteBatch.End();
        }

        public override void Draw(GameTime gameTime)
        {
            // Define our viewport so we can use it to scale our sprites for any screen size
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // Entries start at 0.65 of the viewport height. At a TransitionPosition of 0.5 the
            // square is 0.25, which pushes them 64 px lower while transitioning on and 128 px
            // lower while transitioning off.
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            // Start at the x offset and a scaled offset for y. Scaled for different screen resolutions.
            Vector2 entryPosition = new Vector2(0 + menuXOffset, viewportSize.Y * 0.65f + menuYOffset);


            // Square the transition position so the entries ease in
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);


            // Prepare pieces of screen for fading in.
            if (ScreenState == ScreenState.TransitionOn)
                entryPosition.Y += transitionOffset * 256;  // Second group from bottom by 256
            else
                entryPosition.Y += transitionOffset * 512;  // Group from bottom by 512


            ScreenManager.SpriteBatch.Begin();

            // Draw each menu entry string in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Move into loop for changing menu formats
                Color tempbase = menuBaseColor;

                // used for selecting menu entry sprite size. 
                float scale = 0.7f;

                // Determine whether this is the selected entry
                if (IsActive && (i == selectedEntry))
                {
                    // Pulsating effect. The value oscillates between 0 and 2.
                    double time = gameTime.TotalGameTime.TotalSeconds;
                    // Sin(time * 6) + 1 stays in 0..2, so the scale swings between 0.7 and 0.8
                    // once every 2π/6 ≈ 1.05 seconds.
                    float pulsate = (float)Math.Sin(time * 6) + 1;

                    // Use the selected hue, scale between 0.7 and 0.8
                    tempbase = menuSelectedColor;
                    scale += pulsate * 0.05f;
                }


                // Modify alpha according to desired fading behaviour
                tempbase = new Color(tempbase.R, tempbase.G, tempbase.B, TransitionAlpha);


                // An origin at half the line height centres each entry vertically on
                // entryPosition.Y.
                Vector2 origin = new Vector2(0, ScreenManager.Font.LineSpacing / 2);
                // This is measured unscaled. The centring applies the scale, so a pulsing entry
                // stays centred, shifted right by menuXOffset.
                Vector2 textSize = ScreenManager.Font.MeasureString(menuEntries[i]);


                // Center each menu entry horizontally
                entryPosition.X = viewportSize.X / 2 - (textSize.X / 2) * scale + menuXOffset;

                // Write out the thing
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, menuEntries[i], entryPosition, tempbase, 0, origin, scale, SpriteEffects.None, 0);

                // Move down ready for next iteration (scaled for font size)
                entryPosition.Y +=  ScreenManager.Font.LineSpacing * 0.65f;
            }

            // Debug code for getting screen count
            if (WorldRules.debugScreens)
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, ScreenManager.GetScreens().Length.ToString(), Vector2.Zero, Color.Red, 0f, Vector2.Zero, 2f, SpriteEffects.None, 0f);

            ScreenManager.SpriteBatch.End();
        }

    }
}
