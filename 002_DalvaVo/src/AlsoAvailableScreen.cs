/*
 * Shows a self-contained screen that pages through three preview images, one per page, with a
 * single prompt entry drawn by the MenuScreen base. MenuScreen.HandleInput calls OnSelectEntry on
 * select, which advances pageNumber through 0, 1, 2 and back to 0, or OnCancel on cancel, which
 * exits the screen. Update rebuilds the entry list and the menu offsets every frame. Draw picks
 * the texture from pageNumber, slides it down from above the viewport as the transition finishes,
 * then lets base.Draw render the entry on top.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace DalvaVo
{
    class AlsoAvailableScreen : MenuScreen
    {
        // All the graphics this screen uses
        Texture2D currentTitleTexture;
        SpriteFont BBFont;
        Texture2D tagLineTexture;
        /// <summary>
        /// Twelve slots, of which LoadContent fills 0 to 6; Draw only ever shows the slot equal to
        /// pageNumber.
        /// </summary>
        private Texture2D[] titleTexture = new Texture2D[12];

        /// <summary>
        /// Stays in the range 0 to 2 because OnSelectEntry advances it modulo 3; it selects the
        /// texture, its centring width and the switch case in Update and Draw.
        /// </summary>
        int pageNumber = 0;
        int iconIndex = 0;      // Tracks which icon we are currently using
        string iconString = "0123456";
        float iconScale = 1f;

        /// <summary>
        /// This list is only what exists before the first Update, which clears it and leaves one
        /// prompt entry.
        /// </summary>
        public AlsoAvailableScreen() : base()
        {
            // Question types
            MenuEntries.Clear();
            MenuEntries.Add("Q-Types");
            MenuEntries.Add("EQ");
            MenuEntries.Add("MC");
            MenuEntries.Add("T/F");
            MenuEntries.Add("Term");
            MenuEntries.Add("Calc");
            MenuEntries.Add("Unit");
            MenuEntries.Add("Rnd");
            MenuEntries.Add("Page2");
        }


        public override void LoadContent()
        {
            // Slots 0 to 2 are the preview images for pages 0 to 2.
            titleTexture[0] = ScreenManager.Game.Content.Load<Texture2D>("Textures/OtherGameSplashScreens/BillyPreview");
            titleTexture[1] = ScreenManager.Game.Content.Load<Texture2D>("Textures/OtherGameSplashScreens/BB360Preview");
            titleTexture[2] = ScreenManager.Game.Content.Load<Texture2D>("Textures/OtherGameSplashScreens/MUMPreview");

            titleTexture[3] = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/gameplay_title");
            titleTexture[4] = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/gameplay_title");
            titleTexture[5] = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/gameplay_title");
            titleTexture[6] = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/gameplay_title");

            // Set texture for first page
            currentTitleTexture = titleTexture[iconIndex];


            // The font comes from ScreenManager.Content, while the textures above come from
            // ScreenManager.Game.Content.
            BBFont = ScreenManager.Content.Load<SpriteFont>("Fonts/KootenaySmallFont");

            base.LoadContent();
        }


        /// <summary>
        /// Responds to user input, changing the selected entry and accepting or cancelling the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base update runs first, and the offsets are set afterwards on every frame, so
            // MenuScreen.Draw always uses these values.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // MenuScreen.Draw adds these to its centred layout; on a 720-pixel-high viewport the
            // entry sits at 720 × 0.65 − 240 = 228 and 450 pixels right of centre.
            menuXOffset = 450;
            menuYOffset = -240;


            // Each case leaves exactly one entry, so MenuScreen.HandleInput resets any
            // out-of-range selection to 0 and up or down stay on that entry.
            switch (pageNumber)
            {
                case 0:     // Page 1 holder (main page)
                    MenuEntries.Clear();
                    MenuEntries.Add("A-Next (B-Exit)");
                    currentTitleTexture = titleTexture[iconIndex];

                    break;

                case 1:     // Page 2 holder
                    MenuEntries.Clear();
                    MenuEntries.Add("A-Next (B-Exit)");
                    currentTitleTexture = titleTexture[iconIndex];
                    break;

                case 2:     // Page 3 holder
                    MenuEntries.Clear();
                    MenuEntries.Add("A-Next (B-Exit)");
                    currentTitleTexture = titleTexture[iconIndex];
                    break;
            }
        }


        /// <summary>
        /// Called from MenuScreen.HandleInput when select is pressed, with the index of the
        /// highlighted entry.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            ScreenManager.SpriteBatch.Begin();

            // Reset icon string to default
            iconString = "0123456";
            // With a single entry this is 0, and Draw overwrites iconIndex with pageNumber on the
            // next frame.
            iconIndex = entryIndex;


            switch (pageNumber)
            {
                case 0: // Page 1 holder (main page)


                    // Send user to next pseudo-menu screen (Page2)
                    pageNumber = (pageNumber + 1) % 3;
                    iconString = "0123456";
                    iconScale = 0.8f;
                    
                    break;

                case 1:     // Page 2 holder
                    pageNumber = (pageNumber + 1) % 3;
                    iconString = "0123456";
                    iconScale = 0.8f;
                    break;

                case 2:     // Page 3 holder
                    pageNumber = (pageNumber + 1) % 3;
                    iconString = "0123456";
                    iconScale = 0.8f;
                    break;
            }

            ScreenManager.SpriteBatch.End();
        }

        private void ExitMenuEntrySelected()
        {
            OnCancel();
        }


        /// <summary>
        /// Reached from MenuScreen.HandleInput on a cancel press; ExitScreen starts this screen's
        /// transition off.
        /// </summary>
        protected override void OnCancel()
        {
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 titlePosition = new Vector2((viewportSize.X) / 2, viewportSize.Y * 0.12f);   // Text Position
            // Centred on the width of this page's texture, which the switch below draws.
            Vector2 texturePosition = new Vector2((viewportSize.X - titleTexture[pageNumber].Width) / 2, viewportSize.Y * 0.00f);

            // Square the transition position so the texture eases in
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);


            // Prepare texture for fading in (for single element)
            if (ScreenState == ScreenState.TransitionOn)
                titlePosition.Y += transitionOffset * 256;  // Second group from bottom by 256
            else
                titlePosition.Y += transitionOffset * 512;  // Group from bottom by 512

            Color color = Color.White;
            Color BBColor = Color.Yellow;

            ScreenManager.SpriteBatch.Begin();

            // At TransitionPosition 1 the image starts 720 pixels above its resting row, and at 0
            // it is in place.
            texturePosition.Y -= transitionOffset * 720;  // Slide in from the top

            // Tying iconIndex to pageNumber means the drawn texture follows the page.
            iconIndex = pageNumber;
            switch (pageNumber)
            {
                case 0:     // Page 1 holder
                    BBColor = Color.Yellow;
                    currentTitleTexture = titleTexture[iconIndex];
                    ScreenManager.SpriteBatch.Draw(currentTitleTexture, texturePosition, new Color(color.R, color.G, color.B, TransitionAlpha));
                    break;

                case 1:     // Page 2 holder
                    BBColor = Color.Yellow;
                    currentTitleTexture = titleTexture[iconIndex];
                    ScreenManager.SpriteBatch.Draw(currentTitleTexture, texturePosition, new Color(color.R, color.G, color.B, TransitionAlpha));
                    break;

                case 2:     // Page 3 holder
                    BBColor = Color.Yellow;
                    currentTitleTexture = titleTexture[iconIndex];
                    ScreenManager.SpriteBatch.Draw(currentTitleTexture, texturePosition, new Color(color.R, color.G, color.B, TransitionAlpha));
                    break;

                default:
                    BBColor = Color.Yellow;
                    currentTitleTexture = titleTexture[iconIndex];
                    ScreenManager.SpriteBatch.Draw(currentTitleTexture, texturePosition, new Color(color.R, color.G, color.B, TransitionAlpha));
                    break;
            }

            ScreenManager.SpriteBatch.End();
            // Load MenuScreen details
            base.Draw(gameTime);
        }

    }
}
