/*
 * Shows a message over a gradient panel, with a spinning sweep below it, while a background
 * network call runs. The caller starts the call, passes its IAsyncResult here and subscribes to
 * OperationCompleted. The first update that finds the call completed raises the event, starts the
 * exit and drops the result, so the result is handed on once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DalvaVo
{
    /// <summary>
    /// A popup shown while a network call runs in the background: it spins until the call has
    /// completed, then raises OperationCompleted and goes away.
    /// </summary>
    public class NetworkBusyScreen : GameScreen
    {
        #region Fields

        string message;
        IAsyncResult asyncResult;

        Texture2D gradientTexture;
        Texture2D sweepTexture;

        #endregion

        /// <summary>
        /// Carries the completed result so that handlers can finish the call.
        /// </summary>
        public event EventHandler<OperationCompletedEventArgs> OperationCompleted;

        public NetworkBusyScreen(string message, IAsyncResult asyncResult)
        {
            this.message = message;
            this.asyncResult = asyncResult;

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.1);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            gradientTexture = ScreenManager.Content.Load<Texture2D>("gradient");
            sweepTexture = ScreenManager.Content.Load<Texture2D>("Textures/busySweep2");
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Once the call has completed, hand it on, once.
            if (asyncResult != null && asyncResult.IsCompleted)
            {
                if (OperationCompleted != null)
                    OperationCompleted(this, new OperationCompletedEventArgs(asyncResult));

                ExitScreen();

                // Without this, any further update before the screen is removed would raise the
                // event again.
                asyncResult = null;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            const int hPad = 32;
            const int vPad = 16;

            // Center the message text in the viewport, with the spinner beneath it.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            Vector2 sweepSize = new Vector2(sweepTexture.Width, sweepTexture.Height) * 0.64f;
            // The text and the sweep are centred together as one block: a 1280x720 viewport,
            // 200x30 text and a 64-high sweep give ((1280-200)/2, (720-30-64)/2) = (540, 313).
            Vector2 textPosition = (viewportSize - textSize - new Vector2(0, sweepSize.Y)) / 2;

            // The panel pads that block by 32 pixels left and right and by 16 pixels above and
            // below.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPad,
                                                          (int)textPosition.Y - vPad,
                                                          (int)textSize.X + hPad * 2,
                                                          (int)(textSize.Y + sweepSize.Y) + vPad * 2);

            // Fade the popup alpha during transitions.
            Color color = Color.White * (TransitionAlpha / 255f);

            spriteBatch.Begin();

            spriteBatch.Draw(gradientTexture, backgroundRectangle, color);
            spriteBatch.DrawString(font, message, textPosition, color);

            // The sweep turns at three radians a second.
            float sweepRotation = (float)gameTime.TotalGameTime.TotalSeconds * 3;
            // The sweep's centre sits half its scaled height below the text's bottom, so it fills
            // the space kept under the text.
            Vector2 sweepPosition = new Vector2(viewportSize.X / 2, textPosition.Y + textSize.Y + sweepSize.Y / 2);
            // The origin is in unscaled texture pixels, so it is the texture's centre and the
            // sweep spins in place.
            Vector2 sweepOrigin = new Vector2(sweepTexture.Width, sweepTexture.Height) / 2;

            spriteBatch.Draw(sweepTexture, sweepPosition, null, color, sweepRotation,
                             sweepOrigin, 0.64f, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
