/*
 * Plays a video inside a frame over a darkened options background, with a message in a gradient
 * box below it, and in trial mode lets the player buy the full game. LoadContent loads the
 * textures and the video from "Videos/" plus the given name and creates the player. Draw starts
 * playback on its first pass and grabs the current frame each pass. HandleInput opens the
 * Marketplace or stops the video and exits, and UnloadContent disposes the player. The IsExiting
 * and HasStartedPlaying flags keep Draw from starting the video again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace DalvaVo
{
    /// <summary>
    /// A popup message box screen that plays a video and, in trial mode,
    /// offers the purchase of the full game.
    /// </summary>
    internal class PurchaseScreenVideoMessageBox : GameScreen
    {
        private string message;
        private string filename;
        private Texture2D gradientTexture;
        private Texture2D AOKTexture;
        private Texture2D BGTexture;
        private Texture2D xPurchaseTexture,
            bBackTexture,
            FrameTexture;

        /// <summary>
        /// Counts HandleInput calls while showError is set; the flag clears once the count passes
        /// 500.
        /// </summary>
        int frameCounter;

        bool showError;
        private Video video;
        private VideoPlayer vidPlayer;

        Texture2D videoTexture;

        /// <summary>
        /// Set on cancel before the player is stopped, so Draw will not see a stopped player and
        /// start it again.
        /// </summary>
        bool IsExiting;
        bool IsLooping;
        /// <summary>
        /// Makes Play run at most once, so a video that is not looping stays stopped after it ends.
        /// </summary>
        bool HasStartedPlaying;

        #region Initialization

        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public PurchaseScreenVideoMessageBox(string message, string filename, bool loopingOn)
            : this(message, filename, true, loopingOn)
        {
        }

        /// <summary>
        /// Constructor lets the caller specify whether to include the standard
        /// "A=ok, B=cancel" usage text prompt.
        /// </summary>
        public PurchaseScreenVideoMessageBox(string message, string filename, bool includeUsageText, bool loopingOn)
        {
            frameCounter = 0;
            showError = false;
            IsExiting = false;
            IsLooping = loopingOn;
            HasStartedPlaying = false;

            // A message "Buy?" becomes three lines, "Buy?", "A button - YES" and "B button, - NO",
            // and Draw measures all of them to size the box.
            if (includeUsageText)
                this.message = message + "\nA button - YES\nB button, - NO";
            else
                this.message = message;
            this.filename = filename;

            IsPopup = true;

            // Draw scales every colour by TransitionAlpha, so the long transition-on time gives a
            // slow fade-in.
            TransitionOnTime = TimeSpan.FromSeconds(3.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        #endregion

        #region Handle Input


        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            BGTexture = content.Load<Texture2D>("Textures/screens/OptionsScreen");
            gradientTexture = content.Load<Texture2D>("gradient");
            AOKTexture = content.Load<Texture2D>("AOKBNOWAY");
            xPurchaseTexture = content.Load<Texture2D>("XPurchase");
            bBackTexture = content.Load<Texture2D>("BSkip");
            FrameTexture = content.Load<Texture2D>("Textures/screens/VideoFrame");

            video = content.Load<Video>("Videos/" + filename);
            vidPlayer = new VideoPlayer();
            // Looping is fixed here from the constructor argument and is not changed later.
            vidPlayer.IsLooping = IsLooping;

        }

        public override void UnloadContent()
        {
            // Only the player is disposed here; the video and textures come from the game's shared
            // content manager.
            vidPlayer.Dispose();
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (showError)
            {

                frameCounter++;
                if (frameCounter > 500)
                {
                    frameCounter = 0;
                    showError = false;
                }

            }


            // The purchase button works only in trial mode. The controlling player must be signed
            // in to Live, be allowed to buy content, and the Guide must not already be open;
            // otherwise showError is set.
            if (input.IsMenuPurchase && Guide.IsTrialMode)
            {
                // We check to see if the player is signed in, in this case we only
                // allow one player for the purchasing so their profile will be used.
                SignedInGamer gamer =
                    Gamer.SignedInGamers[WorldRules.controllingPlayer];
                bool canBuy = ((gamer != null) && gamer.IsSignedInToLive &&
                    gamer.Privileges.AllowPurchaseContent &&
                    (!Guide.IsVisible));

                // show the purchase screen
                if (canBuy)
                    Guide.ShowMarketplace(WorldRules.controllingPlayer);
                else
                {
                    // we can't purchase the full game 
                    showError = true;
                }
                
            }
            else if (input.MenuCancel)
            {
                IsExiting = true;
                vidPlayer.Stop();
                // Spins until the player reports Stopped, so OnCancel runs only after playback has
                // halted.
                while (!(vidPlayer.State == MediaState.Stopped))
                { }
                if (vidPlayer.State == MediaState.Stopped)
                    OnCancel(); 
                
            }

        }

        protected void OnCancel()
        {

            ExitScreen();
        }
        #endregion



        #region Draw

        public override void Draw(GameTime gameTime)
        {

            // 255 * TransitionAlpha / 255 equals TransitionAlpha, so every channel equals the
            // alpha; for example, alpha 128 gives (128,128,128,128), a half-faded white.
            Color UIColor = new Color((255 * TransitionAlpha / 255),
             (255 * TransitionAlpha / 255), (255 * TransitionAlpha / 255), ((int)TransitionAlpha));

            if (vidPlayer.State == MediaState.Stopped && !IsExiting)
            {
                if (!HasStartedPlaying)
                {
                    vidPlayer.Play(video);
                    HasStartedPlaying = true;
                }
                
            }


            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // The backdrop fades to two thirds of the current alpha, which is 170 at full alpha.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);



            // The texture is not updated while the player is stopped, so the last frame taken
            // stays on screen.
            if (!(vidPlayer.State == MediaState.Stopped))
                videoTexture = vidPlayer.GetTexture();

            // The video has a fixed 640x480 area; the frame texture is drawn 30 pixels left of it
            // and 15 pixels above it.
            Rectangle videoRect = new Rectangle(320, 50, 640, 480);

            // Center the message text in the viewport
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            // Only X is centred; for example, a 400-pixel-wide text in a 1280-wide viewport starts
            // at X 440, and Y is then fixed at 580.
            Vector2 textPosition = (viewportSize - textSize) / 2;
            textPosition.Y = 580;

            // The background includes a border somewhat larger than the text itself
            const int hPad = 32;
            const int vPad = 16;

            // The box is 32 pixels wider on each side and 16 taller above and below, so 400x60
            // text gets a 464x92 box.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPad,
                                                          (int)textPosition.Y - vPad,
                                                          (int)textSize.X + hPad * 2,
                                                          (int)textSize.Y + vPad * 2);

            spriteBatch.Begin();

            //draw background
            spriteBatch.Draw(BGTexture, Vector2.Zero,
                             Color.DarkGray);

            if (videoTexture != null)
                spriteBatch.Draw(videoTexture, videoRect, UIColor * 0.9f);

            spriteBatch.Draw(FrameTexture, new Vector2(videoRect.X - 30, videoRect.Y - 15), UIColor);
                             

            //draw message box background
            spriteBatch.Draw(gradientTexture, backgroundRectangle, UIColor);


            // In trial mode the purchase prompt takes the top slot and skip moves down to Y 130;
            // in the full game only skip is shown, at Y 50.
            if (Guide.IsTrialMode)
            {
                spriteBatch.Draw(xPurchaseTexture, new Vector2(980, 50),
                    UIColor);

                spriteBatch.Draw(bBackTexture, new Vector2(980, 130),
                    UIColor);
            }
            else
            {
                spriteBatch.Draw(bBackTexture, new Vector2(980, 50),
                    UIColor);
            }

            // draw the message box text
            spriteBatch.DrawString(font, message, textPosition, UIColor);

            spriteBatch.End();
        }

        #endregion
    }
}
