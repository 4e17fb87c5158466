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


namespace DalvaVo
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// also serves as new screen for new mission statements
    /// </summary>
    public class InPlayMessageScreen : GameScreen
    {
        /// <summary>
        /// Event raised when the user accepts the message box.
        /// </summary>
        public event EventHandler<EventArgs> Accepted;

        /// <summary>
        /// Event raised when the user cancels the message box.
        /// </summary>
        public event EventHandler<EventArgs> Cancelled;



        #region Fields

        /// <summary>
        /// Default accept prompt; the constructors without prompt text keep this value.
        /// </summary>
        const string usageTextA = "";

        const string usageTextB = "";

        const string ButtonTextA = "A";

        const string ButtonTextB = "B";

        const string ButtonTextX = "X";

        const string ButtonTextY = "Y";

        /// <summary>
        /// Counted against nothing in this class; the timeout uses duration instead.
        /// </summary>
        private int showDuration = 5;

        private int transitionThreshold = 10;



        private bool pauseMenu = false;

        string message;
        PopupScreenType type = PopupScreenType.Awardment;

        SpriteFont smallFont;
        SpriteFont buttonsFont;

        Texture2D frameTexture;
        /// <summary>
        /// timerCounter and duration count HandleInput calls, not seconds. The screen exits once
        /// timerCounter exceeds duration; with no duration it waits for the user.
        /// </summary>
        int timerCounter = 0;
        int duration = 0;
        int delay = 0;

        string userTextA;
        string userTextB;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public InPlayMessageScreen(string message)
        {



            this.message = message;
            // As a popup, the screens underneath keep drawing while this one is up.
            this.IsPopup = true;

            userTextA = usageTextA;
            userTextB = usageTextB;
            timerCounter = 0;

            TransitionOnTime = TimeSpan.FromSeconds(0.05);
            TransitionOffTime = TimeSpan.FromSeconds(0.25);
        }

        public InPlayMessageScreen(string message, PopupScreenType type) :
                    this(message)
        {

            this.type = type;
        }

        public InPlayMessageScreen(string message, PopupScreenType type, float fadeDuration) :
            this(message)
        {
            // fadeDuration is time to remain up in seconds
            TransitionOffTime = TimeSpan.FromSeconds(fadeDuration);
            duration = 3; //no longer time based...
            this.type = type;
            // The frame and message appear once TransitionAlpha reaches 5.
            transitionThreshold = 5;
        }

        public InPlayMessageScreen(string message, PopupScreenType type, float OnTime, float OffTime) :
           this(message)
        {
            TransitionOnTime = TimeSpan.FromSeconds(OnTime);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            // The cast applies before the multiply, so OffTime is cut to whole seconds first: 2.7
            // becomes 2, then 120 calls, about two seconds at 60 calls per second.
            duration = (int)OffTime * 60;
            // At 255 the frame and message draw only when the screen is fully transitioned on.
            transitionThreshold = 255;
            this.type = type;
        }



        /// <summary>
        /// Constructor lets the caller specify whether to include the standard
        /// "A=ok, B=cancel" usage text prompt.
        /// </summary>
        public InPlayMessageScreen(string message, bool pauseMenu, string acceptText, string rejectText)
            : this(message)
        {
            this.pauseMenu = pauseMenu;
            userTextA = acceptText;
            userTextB = rejectText;
        }

        /// <summary>
        /// Constructor lets the caller specify whether to include the standard
        /// "A=ok, B=cancel" usage text prompt.
        /// </summary>
        public InPlayMessageScreen(string message, bool pauseMenu)
            : this(message)
        {
            this.pauseMenu = pauseMenu;
            // With empty prompts no B glyph is drawn, and the A glyph resolves to a space.
            userTextA = "";
            userTextB = "";
        }

        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            frameTexture = this.ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Screens/PopupFrames");


            smallFont = ScreenManager.Content.Load<SpriteFont>(@"Fonts/MessageBox");

            buttonsFont = ScreenManager.Content.Load<SpriteFont>(@"Fonts/buttonsFont");

            //need to set the right button to cover the symbol for " "
            buttonsFont.DefaultCharacter = ' ';
        }



        #endregion

        #region Handle Input



        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // This runs before the accept and cancel checks, so a call can both time out and raise
            // an event.
            timerCounter++; //timer action
            if (duration > 0 && timerCounter > duration) //hide timer
            {
                ExitScreen();
            }

            // In a pause menu, accept also needs gamepad A held. Otherwise any MessageAccept
            // counts. Accept is tested first, so input that matches both raises only Accepted.
            if (input.MessageAccept && (!pauseMenu || input.CurrentGamePadState.Buttons.A == ButtonState.Pressed))
            {
                if (Accepted != null)
                    Accepted(this, EventArgs.Empty);

                ExitScreen();
            }
            else if (input.MessageCancel || (input.MenuSelect && pauseMenu && input.CurrentGamePadState.Buttons.A == ButtonState.Released))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, EventArgs.Empty);

                ExitScreen();
            }
        }

        /// <summary>
        /// Maps the first letter of a prompt to a button glyph, case-sensitive. "Accept" gives the
        /// A glyph, while "" or "accept" give a space. A null prompt throws. The font must be
        /// loaded and hold at least five characters, in the order A, B, X, Y at indexes 1 to 4.
        /// </summary>
        public string getButtonCharacter(string inputString)
        {
            char firstChar = inputString.Length < 1 ? ' ' : inputString[0];
            string retVal = " ";



            switch (firstChar)
            {
                case 'A':
                    retVal = buttonsFont.Characters[1].ToString();
                    break;
                case 'B':
                    retVal = buttonsFont.Characters[2].ToString();
                    break;
                case 'X':
                    retVal = buttonsFont.Characters[3].ToString();
                    break;
                case 'Y':
                    retVal = buttonsFont.Characters[4].ToString();
                    break;

                default:
                    retVal = " ";
                    break;

            }


            return retVal;


        }

        #endregion

        #region Draw


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 textSize = ScreenManager.Font.MeasureString(message);

            // On a 1280x720 viewport the message centre is (640, 553).
            Vector2 centreScreen = new Vector2(viewport.Width / 2, (int)(viewport.Height / 1.3f));

            Vector2 userSize = ScreenManager.Font.MeasureString(userTextA);
            Vector2 userPosition = (viewportSize - userSize) / 2;
            // The first prompt sits 1.5 line spacings below the message centre.
            userPosition.Y = centreScreen.Y + (ScreenManager.Font.LineSpacing * 1.5f);


            float alpha = TransitionAlpha / 255f;
            Color textColor = Color.DarkOrange;
            Color shadowColor = Color.Black * 0.7f;

            // Awardment and any other type stay orange.
            if (type == PopupScreenType.Mission)
                textColor = Color.Green;

            if (type == PopupScreenType.Message)
                textColor = Color.Red;

            Vector2 drawShadowOffset = new Vector2(2, 3);





            // The frame reaches 120 px past each side of the text and is at least 600x200. For
            // text 200 px wide on a 1280 screen, the left edge is min(420, 340) = 340 and the
            // width is 600.
            int framePadding = 120;

            Rectangle frameRectangle = new Rectangle(
            (int)Math.Min(centreScreen.X - (textSize.X / 2) - framePadding, centreScreen.X - 300),
            (int)Math.Min(centreScreen.Y - (textSize.Y * 1.7), centreScreen.Y + 50.0f),
                      (int)Math.Max(textSize.X + 2 * framePadding, 600),
                      (int)Math.Max(textSize.Y, 200)
            );

            // Each PopupScreenType has its own 900x450 cell, stacked vertically in the frame
            // texture. The enum values must match the row order.
            Rectangle popupSource = new Rectangle(0, ((int)type) * 450, 900, 450);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Draw the background rectangle.
            spriteBatch.Begin();

            // Below the threshold only the prompts are drawn, without frame or message.
            if (TransitionAlpha >= transitionThreshold)
            {
                spriteBatch.Draw(frameTexture, frameRectangle, popupSource, Color.White);





                // The shadow is drawn first so the text lands on top. The origin at the text
                // centre centres the message on centreScreen.
                spriteBatch.DrawString(ScreenManager.Font, message, centreScreen + drawShadowOffset, shadowColor, 0,
                                        new Vector2(textSize.X / 2, textSize.Y / 2), 1, SpriteEffects.None, //source, angle of rotation, origin, zoom
                                        0);




                spriteBatch.DrawString(ScreenManager.Font, message, centreScreen, textColor, 0,
                                      new Vector2(textSize.X / 2, textSize.Y / 2), 1, SpriteEffects.None, //source, angle of rotation, origin, zoom
                                      0);
            }

            spriteBatch.DrawString(ScreenManager.Font, userTextA, userPosition, textColor);



            // The glyph sits 25 px left of the prompt and 19 px above it. The -4 carries over, so
            // the second prompt is LineSpacing + 11 px below the first.
            userPosition.Y = userPosition.Y + -4;
            spriteBatch.DrawString(buttonsFont, getButtonCharacter(userTextA), new Vector2(userPosition.X - 25, userPosition.Y - 15), Color.White, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);


            userPosition.Y = userPosition.Y + ((ScreenManager.Font.LineSpacing) + 15);
            spriteBatch.DrawString(ScreenManager.Font, userTextB, userPosition, textColor);

            if (userTextB.Length > 0)
                spriteBatch.DrawString(buttonsFont, getButtonCharacter(userTextB), new Vector2(userPosition.X - 25, userPosition.Y - 15), Color.White , 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        #endregion
    }
}
