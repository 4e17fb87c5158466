using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DalvaVo
{
    public class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;
        SpriteFont smallFont;
        SpriteFont buttonsFont;

        #endregion

        public event EventHandler<EventArgs> Accepted;
        public event EventHandler<EventArgs> Cancelled;

        
        string userTextA;
        string userTextB;

        // MenuScreen uses 'B' to exit any screen, so I need a way to create different MessageBox screen accept options.
        // This is needed for the EndBashMenu for quiting instead of replaying (B button.)
        // If not in pause mode, then presume default.
        private bool pauseMenu = false;


        private const string usageTextA = "A  OK";
        private const string usageTextB = "B  No Way";

        // Keeping these in for later use in a more universal applicable measure, once I can come up with a better means of creating the font map
        // for ('A' , a spinning 'B') and 'X', 'Y' jeweled buttons.
        private const string ButtonTextA = "A";
        private const string ButtonTextB = "B";
        private const string ButtonTextX = "X";
        private const string ButtonTextY = "Y";

        /// <summary>
        /// Constructor.
        /// </summary>
        public MessageBoxScreen(string message)
        {
            this.message = message;

            IsPopup = true;

            userTextA = usageTextA;
            userTextB = usageTextB;

            TransitionOnTime = TimeSpan.FromSeconds(0.25);
            TransitionOffTime = TimeSpan.FromSeconds(0.25);
        }


        /// <summary>
        /// The first character of acceptText and rejectText selects the button glyph drawn beside
        /// each option.
        /// </summary>
        public MessageBoxScreen(string message, bool pauseMenu, string acceptText, string rejectText)
            : this(message)
        {
            this.pauseMenu = pauseMenu;
            userTextA = acceptText;
            userTextB = rejectText;
        }

        public MessageBoxScreen(string message, bool pauseMenu)
            : this(message)
        {
            this.pauseMenu = pauseMenu;
            userTextA = usageTextA;
            userTextB = usageTextB;
        }


        public override void LoadContent()
        {
            smallFont = ScreenManager.Content.Load<SpriteFont>("Fonts/MessageBox");
            buttonsFont = ScreenManager.Content.Load<SpriteFont>("Fonts/buttonsFont");
            // A character the font lacks now draws as a space instead of making SpriteFont throw.
            buttonsFont.DefaultCharacter = ' ';

        }

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // In pauseMenu mode only the 'A' button accepts, rather than 'start'
            if (input.MessageAccept && (!pauseMenu || input.CurrentGamePadState.Buttons.A == ButtonState.Pressed))
            {
                // Subscribers run before ExitScreen. The null check covers a box with no handlers.
                if (Accepted != null)
                    Accepted(this, EventArgs.Empty);

                ExitScreen();
            }
            else if (input.MessageCancel || (input.MenuSelect && pauseMenu && input.CurrentGamePadState.Buttons.A == ButtonState.Released)) 
            {
                // In pause mode a MenuSelect with A released counts as cancel. With A pressed, the
                // accept branch is taken instead whenever MessageAccept is also set.
                if (Cancelled != null)
                    Cancelled(this, EventArgs.Empty);

                ExitScreen();
            }
        }


        public string getButtonCharacter(string inputString)
        {
            // Only the first character matters. An empty string throws IndexOutOfRangeException,
            // so callers must pass at least one character.
            char inputChar = inputString[0];
            string result = " ";

            switch (inputChar)
            {
                case 'A':
                    // Glyphs are picked by their position in the font's character list, so the
                    // character order in Fonts/buttonsFont decides which glyph each letter gets.
                    // Index 0 is never used.
                    result = buttonsFont.Characters[1].ToString();
                    break;
                case 'B':
                    result = buttonsFont.Characters[2].ToString();
                    break;
                case 'X':
                    result = buttonsFont.Characters[3].ToString();
                    break;
                case 'Y':
                    result = buttonsFont.Characters[4].ToString();
                    break;
                default:
                    result = " ";
                    break;
            }

            return result;
        }


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Scaled default font size
            float scale = 0.7f;

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = ScreenManager.Font.MeasureString(message) * scale;
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // Also get size of smallerFont for (A/B) message box escape character
            Vector2 smallTextSize = smallFont.MeasureString(userTextA) * scale;
            // The X is centred on userTextA only. userTextB is drawn at the same X, so both
            // options start left-aligned.
            Vector2 smallTextPosition = (viewportSize - smallTextSize) / 2;
            // The options sit 1.5 scaled lines below the top of the message.
            smallTextPosition.Y = textPosition.Y + (ScreenManager.Font.LineSpacing * 1.5f) * scale;

            // Base orange color, faded with the transition
            Color baseColor = Color.OrangeRed;

            // Colours are premultiplied by TransitionAlpha. OrangeRed (255,69,0) at alpha 128
            // gives (128,34,0,128).
            Color color = new Color(baseColor.R * TransitionAlpha / 255,
                                    baseColor.G * TransitionAlpha / 255,
                                    baseColor.B * TransitionAlpha / 255,
                                    TransitionAlpha);


            // The background includes a border somewhat larger than the text itself.
            Rectangle backgroundRectangle = new Rectangle(
                                            (int)Math.Min(smallTextPosition.X, textPosition.X), 
                                            (int)textPosition.Y,
                                            (int)(Math.Max(smallTextSize.X, textSize.X) * 1.15f),
                                            (int)((ScreenManager.Font.LineSpacing * 2.9f) + smallTextSize.Y));

            // Grows the box by 10% on every side. A 200 px wide box moves 20 px left and becomes
            // 240 px wide. The shifts run before Width and Height grow, so they use the unpadded
            // size.
            backgroundRectangle.X -= (int)(0.1f * backgroundRectangle.Width);
            backgroundRectangle.Y -= (int)(0.1f * backgroundRectangle.Height);
            backgroundRectangle.Width += (int)(0.2f * backgroundRectangle.Width);
            backgroundRectangle.Height += (int)(0.2f * backgroundRectangle.Height);


            // Draw an outline rectangle behind actual popup screen
            int outlineDepth = 1;
            // The outline extends 2 px past the box on each side and is drawn first, so the box
            // covers its centre.
            Rectangle backgroundOutline = new Rectangle(backgroundRectangle.X - 2 * outlineDepth,
                                                        backgroundRectangle.Y - 2 * outlineDepth,
                                                        backgroundRectangle.Width + 4 * outlineDepth,
                                                        backgroundRectangle.Height + 4 * outlineDepth);
            // Both fills are premultiplied by TransitionAlpha and then scaled again by 0.4 and
            // 0.7, so they stay translucent even when fully shown.
            Color outlineColor = new Color(128f * TransitionAlpha / 255,  128f * TransitionAlpha / 255,  128f * TransitionAlpha / 255,  (byte)((float)232 * TransitionAlpha / 255)) * 0.4f;
            Color backgroundColor = new Color(0f * TransitionAlpha / 255, 0f * TransitionAlpha / 255, 0f * TransitionAlpha / 255, (byte)((float)232 * TransitionAlpha / 255)) * 0.7f;



            // Draw the popup rectangle
            ScreenManager.DrawRectangle(backgroundOutline, outlineColor);
            ScreenManager.DrawRectangle(backgroundRectangle, backgroundColor);


            // Produce message text
            ScreenManager.SpriteBatch.Begin();
            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, message, textPosition, color, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);

            #region Display input response options
            // Modify color for input response options (making them darker)
            color = new Color((int)((baseColor.R / 1.5f) * TransitionAlpha / 255), (int)((baseColor.G / 1.5f) * TransitionAlpha / 255), (int)((baseColor.B / 1.5f) * TransitionAlpha / 255), (int)TransitionAlpha);

            // Write out the first option
            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, userTextA, smallTextPosition, color, 0f, new Vector2(0, 0), scale, SpriteEffects.None, 0f);

            // Modify position of button input sprite
            smallTextPosition.Y += -4f;

            // The button glyph is drawn 25 px left of and 15 px above its option text, in plain
            // white that is not faded by the transition.
            if (userTextA.Length > 0)
                ScreenManager.SpriteBatch.DrawString(buttonsFont, getButtonCharacter(userTextA), 
                                            new Vector2(smallTextPosition.X - 25, smallTextPosition.Y - 15), 
                                                 Color.White, 0f, Vector2.Zero, 0.7f, SpriteEffects.None, 0f);

            // Write out the second input option
            smallTextPosition.Y += ScreenManager.Font.LineSpacing + 15;
            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, userTextB, smallTextPosition, color, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);

            // An empty text skips its glyph, since getButtonCharacter needs a first character.
            if (userTextB.Length > 0)
                ScreenManager.SpriteBatch.DrawString(buttonsFont, getButtonCharacter(userTextB),
                                            new Vector2(smallTextPosition.X - 25, smallTextPosition.Y - 15),
                                                 Color.White, 0f, Vector2.Zero, 0.7f, SpriteEffects.None, 0f);
            #endregion

            ScreenManager.SpriteBatch.End();
        }
    }
}
