/*
 * Draws a full-screen menu background image, and in trial mode adds a pulsing, color-cycling,
 * tilted word over it. Activate loads the texture through a ContentManager that this screen
 * creates and owns, and Unload releases everything loaded through that manager. Update hides any
 * covering screens from the base class. Draw works only with the screen manager's shared
 * SpriteBatch, keeping all its drawing between its own Begin and End calls.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using GameStateManagement;
#endregion

namespace ZenvoDor
{
    /// <summary>
    /// The background screen sits behind all the other menu screens.
    /// It draws a background image that remains fixed in place regardless
    /// of whatever transitions the screens on top of it may be doing.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Private to this screen, so Unload frees only the assets loaded here and not content used
        /// by other screens.
        /// </summary>
        ContentManager content;
        Texture2D backgroundTexture;

        #endregion

        #region Initialization
        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void Activate(bool instancePreserved)
        {
            // A preserved instance keeps its loaded texture, so loading is skipped in that case.
            if (!instancePreserved)
            {
                // Created lazily once; later activations reuse the same manager.
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");

                backgroundTexture = content.Load<Texture2D>("MenuBackground");
            }
        }


        public override void Unload()
        {
            // Releases every asset loaded through this screen's manager, including the background
            // texture.
            content.Unload();
        }

        #endregion

        #region Update and Draw
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false instead of coveredByOtherScreen keeps the base transition logic
            // treating the screen as uncovered, so it does not transition off while menus are
            // stacked on it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            // Fade the brightness according to the screen transition state.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // Stretching to the viewport rectangle makes the image fill the screen at any
            // resolution or aspect ratio.
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            spriteBatch.Begin();

            // The same value in all three channels darkens the image toward black during
            // transitions instead of making it see-through.
            spriteBatch.Draw(backgroundTexture, fullscreen, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            if (ScreenManager.isGameInTrialMode())
            {
                GraphicsDevice device = ScreenManager.GraphicsDevice;
                SpriteFont font = ScreenManager.Font;
                string message = "Trial";
                double time = gameTime.TotalGameTime.TotalSeconds;
                // pulsate swings between 0.9 and 1.1; the channels oscillate at different rates so
                // the hue drifts, e.g. red stays within 0.4 to 1.0 while blue dips below zero for
                // part of each cycle, where Color clamps it.
                float pulsate = (float)(1.0 + 0.1 * Math.Sin(time * 1.1));
                float red = (float)(0.7 + 0.3 * Math.Sin(time * 1.7));
                float green = (float)(0.5 + 0.35 * Math.Sin(time * 1.5));
                float blue = (float)(0.1 + 0.6 * Math.Sin(time * 1.3));
                Color color = new Color(TransitionAlpha * red, TransitionAlpha * green, TransitionAlpha * blue);
                Viewport vp = device.Viewport;
                // Scale is relative to a 1280-pixel-wide layout; at 1920 wide the factor is 1.5,
                // so the final text scale runs from about 2.3 to 2.8.
                float screenScaling = vp.Width / 1280f;

                Vector2 position = new Vector2(0.2f*device.Viewport.Width, 0.13f*device.Viewport.Width);
                Vector2 origin = font.MeasureString(message) / 2;
                // The inherited DrawString helper gets Color.Black with the same position, origin,
                // scale and -37 degree angle before the colored text is drawn over it.
                DrawString(1, spriteBatch, font, message, position, origin, pulsate*screenScaling*1.7f, Color.Black, -37 * (float)(Math.PI / 180));
                spriteBatch.DrawString(font, message, position, color, -37*(float)(Math.PI/180), origin, pulsate * screenScaling*1.7f, 0, 0);
            }

            spriteBatch.End();
        }
        #endregion
    }
}
