/*
 * Loads one credits texture and draws it centered on the viewport. Select or cancel calls
 * ExitScreen, which lets the base class run the half-second transition off before it removes the
 * screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DalvaVo
{
    /// <summary>
    /// Shows the credits over the main menu until the player goes back.
    /// </summary>
    public class CreditsScreen : GameScreen
    {
        Texture2D creditsTexture;

        public CreditsScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            creditsTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Screens/CreditsScreen");
        }

        public override void HandleInput(InputState input)
        {
            if (input.MenuCancel || input.MenuSelect)
                ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            // The credits slide down into place as the screen transitions on.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            // Halfway through a transition, TransitionPosition 0.5 gives an offset of 0.25, so the
            // texture sits 64 pixels above center; at 0 it is centered.
            Vector2 position = new Vector2((viewportSize.X - creditsTexture.Width) / 2,
                                           (viewportSize.Y - creditsTexture.Height) / 2 - transitionOffset * 256);

            ScreenManager.SpriteBatch.Begin();
            // TransitionAlpha over 255 scales the tint from 0 to 1, so the texture fades with the
            // transition.
            ScreenManager.SpriteBatch.Draw(creditsTexture, position, Color.White * (TransitionAlpha / 255f));
            ScreenManager.SpriteBatch.End();
        }
    }
}
