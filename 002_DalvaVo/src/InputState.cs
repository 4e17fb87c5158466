using Microsoft.Xna.Framework.Input;

namespace DalvaVo
{
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both the current
    /// and previous state of the input devices of the controlling player, and implements query
    /// properties for high level input actions such as "move up through the menu" or "mark
    /// ready in the lobby".
    /// </summary>
    public class InputState
    {
        #region Fields

        public KeyboardState CurrentKeyboardState;
        public GamePadState CurrentGamePadState;

        public KeyboardState LastKeyboardState;
        public GamePadState LastGamePadState;

        #endregion

        #region Properties

        public bool MenuUp
        {
            get
            {
                return IsNewKeyPress(Keys.Up) ||
                       IsNewButtonPress(Buttons.DPadUp) ||
                       IsNewButtonPress(Buttons.LeftThumbstickUp);
            }
        }

        public bool MenuDown
        {
            get
            {
                return IsNewKeyPress(Keys.Down) ||
                       IsNewButtonPress(Buttons.DPadDown) ||
                       IsNewButtonPress(Buttons.LeftThumbstickDown);
            }
        }

        public bool MenuSelect
        {
            get
            {
                return IsNewKeyPress(Keys.Space) ||
                       IsNewKeyPress(Keys.Enter) ||
                       IsNewButtonPress(Buttons.A) ||
                       IsNewButtonPress(Buttons.Start);
            }
        }

        public bool MenuCancel
        {
            get
            {
                return IsNewKeyPress(Keys.Escape) ||
                       IsNewButtonPress(Buttons.B) ||
                       IsNewButtonPress(Buttons.Back);
            }
        }

        /// <summary>
        /// A message box is accepted and cancelled with the menu keys.
        /// </summary>
        public bool MessageAccept
        {
            get { return MenuSelect; }
        }

        public bool MessageCancel
        {
            get { return MenuCancel; }
        }

        /// <summary>
        /// The purchase offer's X button.
        /// </summary>
        public bool IsMenuPurchase
        {
            get { return IsNewKeyPress(Keys.X) || IsNewButtonPress(Buttons.X); }
        }

        /// <summary>
        /// The lobby's "X-Ready".
        /// </summary>
        public bool MarkReady
        {
            get { return IsNewKeyPress(Keys.X) || IsNewButtonPress(Buttons.X); }
        }

        public bool YPressed
        {
            get { return IsNewKeyPress(Keys.Y) || IsNewButtonPress(Buttons.Y); }
        }

        public bool PlayFieldChangeUp
        {
            get { return IsNewKeyPress(Keys.Right) || IsNewButtonPress(Buttons.DPadRight); }
        }

        public bool PlayFieldChangeDown
        {
            get { return IsNewKeyPress(Keys.Left) || IsNewButtonPress(Buttons.DPadLeft); }
        }

        /// <summary>
        /// "LB--  (Change Color)  ++RB": the shoulder buttons, or E and Q.
        /// </summary>
        public bool ShipColorChangeUp
        {
            get { return IsNewKeyPress(Keys.E) || IsNewButtonPress(Buttons.RightShoulder); }
        }

        public bool ShipColorChangeDown
        {
            get { return IsNewKeyPress(Keys.Q) || IsNewButtonPress(Buttons.LeftShoulder); }
        }

        /// <summary>
        /// "LT--  (Change  Ship)  ++RT": the triggers, or C and Z.
        /// </summary>
        public bool ShipModelChangeUp
        {
            get { return IsNewKeyPress(Keys.C) || IsNewButtonPress(Buttons.RightTrigger); }
        }

        public bool ShipModelChangeDown
        {
            get { return IsNewKeyPress(Keys.Z) || IsNewButtonPress(Buttons.LeftTrigger); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the latest state of the keyboard and of the controlling player's gamepad.
        /// </summary>
        public void Update()
        {
            LastKeyboardState = CurrentKeyboardState;
            LastGamePadState = CurrentGamePadState;

            CurrentKeyboardState = Keyboard.GetState();
            CurrentGamePadState = GamePad.GetState(WorldRules.controllingPlayer);
        }

        /// <summary>
        /// True only on the update in which the key went down.
        /// </summary>
        public bool IsNewKeyPress(Keys key)
        {
            return (CurrentKeyboardState.IsKeyDown(key) &&
                    LastKeyboardState.IsKeyUp(key));
        }

        /// <summary>
        /// True only on the update in which the button went down.
        /// </summary>
        public bool IsNewButtonPress(Buttons button)
        {
            return (CurrentGamePadState.IsButtonDown(button) &&
                    LastGamePadState.IsButtonUp(button));
        }

        #endregion
    }
}
