#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZenvoDor;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// A line of text in a MenuScreen that raises Selected when it is chosen.
    /// </summary>
    class MenuEntry
    {
        #region Fields

        /// <summary>
        /// How strongly the entry pulses: it rises to 1 while the entry is selected and falls
        /// back to 0 after, over a quarter of a second.
        /// </summary>
        float highlight;

        #endregion

        #region Properties and Events

        public string Text { get; private set; }

        public event EventHandler<PlayerIndexEventArgs> Selected;

        #endregion

        #region Initialization

        public MenuEntry(string text)
        {
            Text = text;
        }

        #endregion

        #region Update and Draw

        internal void Select(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        internal void Update(bool isSelected, GameTime gameTime)
        {
            float step = 4 * (float)gameTime.ElapsedGameTime.TotalSeconds;

            highlight = MathHelper.Clamp(highlight + (isSelected ? step : -step), 0, 1);
        }

        /// <summary>
        /// Draws the text with its left end at position.X and centred on position.Y: yellow and
        /// pulsing in size when selected, white otherwise.
        /// </summary>
        internal void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            SpriteFont font = screen.ScreenManager.Font;
            float pulse = 0.05f * highlight * ((float)Math.Sin(6 * gameTime.TotalGameTime.TotalSeconds) + 1);
            float scale = (1 + pulse) * screen.GraphicsDevice.Viewport.Width / 1280f;
            Color color = (isSelected ? Color.Yellow : Color.White) * screen.TransitionAlpha;

            screen.ScreenManager.SpriteBatch.DrawString(font, Text, position, color, 0,
                new Vector2(0, font.LineSpacing / 2), scale, SpriteEffects.None, 0);
        }

        #endregion
    }
}
