#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ZenvoDor;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;
        string prompt;

        InputAction menuSelect;
        InputAction menuCancel;

        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message)
            : this(message, "\u0080 OK  \u0081 Cancel")
        { }

        /// <summary>
        /// Constructor lets the caller specify the button prompt drawn under the message.
        /// </summary>
        public MessageBoxScreen(string message, string prompt)
        {
            this.message = message;
            this.prompt = prompt;

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            menuSelect = new InputAction(
                new Buttons[] { Buttons.A, Buttons.Start },
                new Keys[] { Keys.Space, Keys.Enter },
                true);
            menuCancel = new InputAction(
                new Buttons[] { Buttons.B, Buttons.Back },
                new Keys[] { Keys.Escape, Keys.Back },
                true);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if (menuSelect.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
            else if (menuCancel.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the message box over a darkened copy of the screens below.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            SpriteFont buttonFont = ScreenManager.GetButtonFont;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport, with the prompt under it.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            float scale = viewport.Width / 1280f;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textPosition = viewportSize / 2;
            Vector2 textOrigin = font.MeasureString(message) / 2;
            Vector2 promptPosition = textPosition + new Vector2(0, scale * (textOrigin.Y + buttonFont.LineSpacing));
            Vector2 promptOrigin = buttonFont.MeasureString(prompt) / 2;

            // Fade the popup alpha during transitions.
            Color color = Color.White * TransitionAlpha;

            spriteBatch.Begin();

            DrawString(2, spriteBatch, font, message, textPosition, textOrigin, scale);
            spriteBatch.DrawString(font, message, textPosition, color, 0, textOrigin, scale, SpriteEffects.None, 0);
            DrawString(1, spriteBatch, ScreenManager.GetButtonBkgndFont, prompt, promptPosition, promptOrigin, scale);
            spriteBatch.DrawString(buttonFont, prompt, promptPosition, color, 0, promptOrigin, scale, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        #endregion
    }
}
