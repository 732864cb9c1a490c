#region Using Statements
using Microsoft.Xna.Framework;
using GameStateManagement;
#endregion

namespace ZenvoDor
{
    /// <summary>
    /// The game: a 1280x720 window run by the screen manager, which starts on the background
    /// and the press-start screen.
    /// </summary>
    class ZenvoDor : Game
    {
        #region Initialization

        public ZenvoDor()
        {
            Content.RootDirectory = "Content";

            GraphicsDeviceManager graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            ScreenManager screenManager = new ScreenManager(this);
            Components.Add(screenManager);
            screenManager.AddScreen(new BackgroundScreen(), null);
            screenManager.AddScreen(new StartScreen(), null);
        }

        #endregion

        #region Draw

        /// <summary>
        /// Clears to black under the screens, which the screen manager draws.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }

        #endregion
    }
}
