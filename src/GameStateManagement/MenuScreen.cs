#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ZenvoDor;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// A titled list of entries, one selected at a time. Up and down move the selection round
    /// the list, select raises the entry's Selected event and cancel backs out.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// The select and cancel bindings, which MessageBoxScreen answers to as well.
        /// </summary>
        internal static readonly InputAction SelectAction = new InputAction(
            new Buttons[] { Buttons.A, Buttons.Start }, new Keys[] { Keys.Enter, Keys.Space }, true);
        internal static readonly InputAction CancelAction = new InputAction(
            new Buttons[] { Buttons.B, Buttons.Back }, new Keys[] { Keys.Back, Keys.Escape }, true);

        static readonly InputAction UpAction = new InputAction(
            new Buttons[] { Buttons.DPadUp, Buttons.LeftThumbstickUp }, new Keys[] { Keys.Up }, true);
        static readonly InputAction DownAction = new InputAction(
            new Buttons[] { Buttons.DPadDown, Buttons.LeftThumbstickDown }, new Keys[] { Keys.Down }, true);

        List<MenuEntry> menuEntries = new List<MenuEntry>();
        int selectedEntry;
        string menuTitle;

        #endregion

        #region Properties

        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        #endregion

        #region Initialization

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;

            if (UpAction.Evaluate(input, ControllingPlayer, out playerIndex))
                selectedEntry = (selectedEntry + menuEntries.Count - 1) % menuEntries.Count;

            if (DownAction.Evaluate(input, ControllingPlayer, out playerIndex))
                selectedEntry = (selectedEntry + 1) % menuEntries.Count;

            if (SelectAction.Evaluate(input, ControllingPlayer, out playerIndex))
                menuEntries[selectedEntry].Select(playerIndex);
            else if (CancelAction.Evaluate(input, ControllingPlayer, out playerIndex))
                OnCancel(playerIndex);
        }

        /// <summary>
        /// Backs out of the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// OnCancel in the form of a Selected handler, for a "back" entry.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            for (int i = 0; i < menuEntries.Count; i++)
                menuEntries[i].Update(IsActive && i == selectedEntry, gameTime);
        }

        /// <summary>
        /// The entries stand centred one under the other from 35% of the height down, with the
        /// title above them. In a fade the entries slide in from the left and out to the right,
        /// and the title slides up; squaring the fade slows the slide as it ends.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = GraphicsDevice.Viewport;
            float scale = viewport.Width / 1280f;
            float slide = TransitionPosition * TransitionPosition;
            float slideX = ScreenState == ScreenState.TransitionOn ? -256 * slide : 512 * slide;

            spriteBatch.Begin();

            Vector2 position = new Vector2(0, 0.35f * viewport.Height);
            for (int i = 0; i < menuEntries.Count; i++)
            {
                position.X = (viewport.Width - scale * font.MeasureString(menuEntries[i].Text).X) / 2 + slideX;
                menuEntries[i].Draw(this, position, IsActive && i == selectedEntry, gameTime);
                position.Y += scale * font.LineSpacing;
            }

            Vector2 titlePosition = new Vector2(viewport.Width / 2, (0.175f - 0.125f * slide) * viewport.Height);
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;

            DrawString(1, spriteBatch, font, menuTitle, titlePosition, titleOrigin, 1.25f * scale);
            spriteBatch.DrawString(font, menuTitle, titlePosition, new Color(192, 192, 192) * TransitionAlpha,
                                   0, titleOrigin, 1.25f * scale, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        #endregion
    }
}
