#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// The keyboard and the four pads, this frame and the frame before, indexed by player. The
    /// one keyboard acts for every player, so each player's keyboard entry is the same.
    /// </summary>
    class InputState
    {
        #region Fields

        public readonly KeyboardState[] CurrentKeyboardStates = new KeyboardState[4];
        public readonly GamePadState[] CurrentGamePadStates = new GamePadState[4];

        public readonly KeyboardState[] LastKeyboardStates = new KeyboardState[4];
        public readonly GamePadState[] LastGamePadStates = new GamePadState[4];

        /// <summary>
        /// Whether each pad has ever been connected, so that a pad pulled out can be told from
        /// one that never was.
        /// </summary>
        public readonly bool[] GamePadWasConnected = new bool[4];

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the devices; the screen manager calls it once a frame.
        /// </summary>
        public void Update()
        {
            KeyboardState keyboard = Keyboard.GetState();

            for (int i = 0; i < 4; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = keyboard;
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                GamePadWasConnected[i] |= CurrentGamePadStates[i].IsConnected;
            }
        }

        #endregion
    }
}
