/*
 * Abstract GameScreen subclass whose only member is an empty protected constructor, so it adds no
 * behaviour and can be created only through derived screens.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GameStateManagement;

namespace ZenvoDor
{
    /// <summary>
    /// Screen that all minigames should inherit from
    /// </summary>
    abstract class MiniGame : GameScreen
    {
        #region Initialization
        protected MiniGame()
        {
        }
        #endregion
    }
}
