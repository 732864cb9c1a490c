#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// A command, such as "menu up" or "throw", bound to pad buttons and keys.
    /// </summary>
    class InputAction
    {
        #region Fields

        readonly Buttons[] buttons;
        readonly Keys[] keys;
        /// <summary>
        /// True: the action fires on the frame a button or key goes down. False: on every frame
        /// that one is held.
        /// </summary>
        readonly bool newPressOnly;

        #endregion

        #region Initialization

        public InputAction(Buttons[] buttons, Keys[] keys, bool newPressOnly)
        {
            this.buttons = buttons;
            this.keys = keys;
            this.newPressOnly = newPressOnly;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Whether the controlling player, or with null any player, fired the action this frame;
        /// player tells which one did. Players are tried from One up, so the keyboard, which
        /// acts for all of them, answers as player One.
        /// </summary>
        public bool Evaluate(InputState state, PlayerIndex? controllingPlayer, out PlayerIndex player)
        {
            for (player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
            {
                if (controllingPlayer.HasValue && controllingPlayer.Value != player)
                    continue;

                int i = (int)player;

                foreach (Buttons button in buttons)
                {
                    if (Fired(state.CurrentGamePadStates[i].IsButtonDown(button),
                              state.LastGamePadStates[i].IsButtonDown(button)))
                        return true;
                }

                foreach (Keys key in keys)
                {
                    if (Fired(state.CurrentKeyboardStates[i].IsKeyDown(key),
                              state.LastKeyboardStates[i].IsKeyDown(key)))
                        return true;
                }
            }

            player = PlayerIndex.One;
            return false;
        }

        #endregion

        bool Fired(bool down, bool wasDown)
        {
            return down && !(newPressOnly && wasDown);
        }
    }
}
