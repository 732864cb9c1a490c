using System;
using Microsoft.Xna.Framework;

namespace ZenvoDor
{
    /// <summary>
    /// Carries the pad that chose a menu entry, so the next screen can be controlled by that same
    /// pad.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the index of the player who triggered this event.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
        PlayerIndex playerIndex;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        #endregion
    }
}
