/*
 * Draws the persistent backdrop: a starfield panned around a circle, with a header image centred
 * near the top. The pan angle is the time accumulated in Draw divided by the parallax period, and
 * the offset is that angle's cosine and sine scaled by the amplitude. The starfield is created in
 * LoadContent and released in UnloadContent or Dispose; Draw skips it once it is null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

using Microsoft.Xna.Framework.Content;

namespace DalvaVo
{
    public class BackgroundScreen : GameScreen, IDisposable
    {
        #region Fields

        /// <summary>
        /// The angle advances one radian per 30 seconds, so a full circle takes about 2π × 30 ≈ 188
        /// seconds; the offset radius is 2048.
        /// </summary>
        private const float starsParallaxPeriod = 30;
        private const float starsParallaxAmplitude = 2048;

        Starfield starfield;
        /// <summary>
        /// Accumulated seconds; it only grows while Draw runs.
        /// </summary>
        double movement;                        // Used in background screen construction for 3d animation of starfield

        private Texture2D titleTexture;         // Header texture

        #endregion


        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1);
            TransitionOffTime = TimeSpan.FromSeconds(1);
        }


        public override void LoadContent()
        {
            titleTexture = ScreenManager.Content.Load<Texture2D>("Textures/Headers/GameNameHeader");

            movement = 0;
            // With movement at 0 the starting offset is (2048, 0).
            starfield = new Starfield(Vector2.Multiply(new Vector2(
                            (float)Math.Cos(movement / starsParallaxPeriod), (float)Math.Sin(movement / starsParallaxPeriod)), starsParallaxAmplitude),
                            ScreenManager.GraphicsDevice,
                            ScreenManager.Content);
            starfield.LoadContent();

            base.LoadContent();
        }


        public override void UnloadContent()
        {
            // Setting the field to null makes Draw skip the starfield and makes a later Dispose
            // find nothing to release.
            if (starfield != null)
            {
                starfield.UnloadContent();
                starfield = null;
            }

            base.UnloadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false means the base update never treats this screen as covered, whatever
            // screens lie above it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {

            // Draw the star screen.
            Vector2 parallax;

            if (starfield != null)
            {
                // Keep track of 'eye movement' to simulate porthole effect.
                movement += gameTime.ElapsedGameTime.TotalSeconds;

                // Compute the circular parallax offset for the starfield.
                parallax = Vector2.Multiply(new Vector2(
                                (float)Math.Cos(movement / starsParallaxPeriod), (float)Math.Sin(movement / starsParallaxPeriod)), starsParallaxAmplitude);
                starfield.Draw(parallax);
            }

            // Header texture position
            if (titleTexture != null)
            {
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                // On a 720-pixel-high viewport the header's top sits at 720 × 0.015 = 10.8 pixels.
                Vector2 texturePosition = new Vector2((viewportSize.X - titleTexture.Width) / 2, viewportSize.Y * 0.015f);

                ScreenManager.SpriteBatch.Begin();
                ScreenManager.SpriteBatch.Draw(titleTexture, texturePosition, Color.White);
                ScreenManager.SpriteBatch.End();
            }
        }


        #region IDisposable Members


        ~BackgroundScreen()
        {
            // With false, Dispose(bool) does nothing, so the finalizer path releases no objects.
            Dispose(false);
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The lock keeps the null check and release together, so concurrent Dispose calls
                // on this instance release the starfield at most once.
                lock (this)
                {
                    if (starfield != null)
                    {
                        starfield.Dispose();
                        starfield = null;
                    }
                }
            }
        }

        #endregion
    }
}
