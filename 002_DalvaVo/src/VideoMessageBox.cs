/*
 * Pop-up screen that plays a video inside a framed rectangle over a static background, with a
 * caption centred beneath it. The constructor fixes the geometry, the caption and the looping
 * flag. LoadContent must run before HandleInput, Draw or UnloadContent, because it creates the
 * player and loads the video and textures. Draw starts playback and copies the current video frame
 * on each call, while HandleInput stops the player on cancel and exits the screen. The shared
 * IsExiting flag keeps Draw from restarting playback once cancelling has begun.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace DalvaVo

{
    class VideoMessageBox : GameScreen
    {
        #region Fields
        
        string message;
        string filename;
        
        Texture2D gradientTexture;
        Texture2D AOKTexture;  //AnsOkTexture
        Texture2D BGTexture;
        Texture2D xPurchaseTexture;
        Texture2D bBackTexture;
        Texture2D FrameTexture;
        Texture2D tagLineTexture;
        Texture2D videoTexture;
    
    
        Rectangle screenRectangle;
        Rectangle frameRectangle;
        Viewport viewport;
        Vector2 viewportSize;
        Vector2 textSize;
        Vector2 textPosition;

        int frameCounter;
        bool showError;
        bool IsExiting;
        bool IsLooping;
        bool HasStartedPlaying;


        SpriteBatch spriteBatch;
        SpriteFont font;

        Video video;
        VideoPlayer vidPlayer;
        #endregion

        #region Initialization
        /// <summary>
        /// Delegates with includeUsageText set to true, so the caption always gets the button lines
        /// appended.
        /// </summary>
        public VideoMessageBox(string message, string filename, bool loopingOn)
            : this(message, filename, true, loopingOn)
        {
        }

        public VideoMessageBox(string message, string filename, bool includeUsageText, bool loopingOn)
        {
            // The video area is 720 by 405 at (280,50).
            screenRectangle = new Rectangle(280,50,720,405);
            // Grows the video area by 20 px on each side and 15 px above and below, giving
            // (260,35,760,435), so the frame texture surrounds the video.
            frameRectangle = new Rectangle(screenRectangle.X-20,screenRectangle.Y-15,screenRectangle.Width+40,screenRectangle.Height+30);

            frameCounter = 0;
            showError = false;
            IsExiting = false;
            IsLooping = loopingOn;
            HasStartedPlaying = false;
       
            // The usage lines add two extra text lines, which become part of the measured caption
            // size in LoadContent.
            if(includeUsageText)
                this.message = message+"\nA button - YES\nB button, - NO";
            else
                this.message = message;

            this.filename = filename;

            IsPopup = true;

            // A 3.5 s fade-in against a 0.5 s fade-out; TransitionAlpha drives the fade in Draw.
            TransitionOnTime = TimeSpan.FromSeconds(3.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            BGTexture = content.Load<Texture2D>("Textures/screens/StaticBGScreen");
            gradientTexture = content.Load<Texture2D>("gradient");
            AOKTexture = content.Load<Texture2D>("AOKBNOWAY");
            xPurchaseTexture = content.Load<Texture2D>("XPurchase");
            bBackTexture = content.Load<Texture2D>("BSkip");
            FrameTexture = content.Load<Texture2D>("Textures/screens/VideoFrame");


            // The filename is resolved under the Videos content folder, e.g. "intro" loads
            // "Videos/intro".
            video = content.Load<Video>("Videos/"+filename);
            vidPlayer = new VideoPlayer();
            // Looping is set before the first Play call in Draw, so it applies from the start.
            vidPlayer.IsLooping = IsLooping;


            spriteBatch = ScreenManager.SpriteBatch;
            font = ScreenManager.Font;

            viewport = ScreenManager.GraphicsDevice.Viewport;
            viewportSize = new Vector2(viewport.Width, viewport.Height);

            textSize = font.MeasureString(message);
            // Centres the caption horizontally, then pins it at Y 580. For example, a 1280-wide
            // viewport and a 400-wide caption give X 440.
            textPosition = (viewportSize - textSize) / 2;
            textPosition.Y = 580;
        }

        public override void UnloadContent()
        {
            // vidPlayer is created in LoadContent, so this relies on LoadContent having run.
            vidPlayer.Dispose();
        }
        #endregion

        #region public Methods
        public override void HandleInput(InputState input)
        {
            if (showError)
            {
                // While showError is set, each input call advances the counter, and the flag
                // clears once the counter passes 500.
                frameCounter++;

                if (frameCounter > 500)
                {
                    frameCounter = 0;
                    showError = false;
                }
                
            }

            if (input.MenuCancel)
            {
                // IsExiting is set before stopping, so Draw will not see a Stopped player and
                // start it again.
                IsExiting = true;
                vidPlayer.Stop();
                // Blocks until the player reports Stopped, so ExitScreen only runs after playback
                // has halted.
                while (vidPlayer.State != MediaState.Stopped) { }
                if (vidPlayer.State == MediaState.Stopped)
                    OnCancel();
            }
        }

        protected void OnCancel()
        {
            ExitScreen();
        }
        public override void Draw(GameTime gameTime)
        {
            // All four channels are derived from TransitionAlpha, so every sprite fades together
            // with the screen transition.
            Color colorFade = new Color((255 * TransitionAlpha) / 255,
                (255 * TransitionAlpha) / 255, (255 * TransitionAlpha) / 255, (int)TransitionAlpha);

            
            
            if (vidPlayer.State == MediaState.Stopped && IsExiting == false)
            {
                // HasStartedPlaying allows only one Play call, so a non-looping video that ends
                // and returns to Stopped is not replayed.
                if (HasStartedPlaying == false)
                {
                    vidPlayer.Play(video);
                    HasStartedPlaying = true;
                }

            }

            // Darkens whatever is behind the pop-up to two thirds of the transition alpha.
            ScreenManager.FadeBackBufferToBlack((TransitionAlpha*2)/3);
            
            // Frames are fetched only while playing, so after the video stops the last frame stays
            // in videoTexture and keeps being drawn.
            if(vidPlayer.State != MediaState.Stopped)
                videoTexture = vidPlayer.GetTexture();
  
            // The backing box pads the caption by 32 px left and right and 16 px top and bottom.
            Rectangle rect = new Rectangle((int)textPosition.X - 32, (int)textPosition.Y - 16,
                                              (int)textSize.X + 64, (int)textSize.Y + 32);
            
            // Draw order sets layering: background, video, frame over the video, the gradient box,
            // the skip button and finally the caption on top.
            spriteBatch.Begin();

                    spriteBatch.Draw(BGTexture, Vector2.Zero, Color.DarkGray);
                    
                    if (videoTexture != null)
                        spriteBatch.Draw(videoTexture, screenRectangle, colorFade);

                    spriteBatch.Draw(FrameTexture, frameRectangle, colorFade);

                    spriteBatch.Draw(gradientTexture, rect, colorFade);

                    if (Guide.IsTrialMode)
                    {
                        spriteBatch.Draw(bBackTexture, new Vector2(980, 50), colorFade);
                    }
                    else
                    {
                        spriteBatch.Draw(bBackTexture, new Vector2(980, 50), colorFade);
                    }

                    spriteBatch.DrawString(font, message, textPosition, colorFade);

            spriteBatch.End();
            
            
           
        }
        #endregion
    }
}
