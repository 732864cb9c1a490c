/*
 * Shows a message and a button prompt as a popup, and reports acceptance through the Accepted
 * event so the screen that opened it can act on the answer. Input uses the menus' shared select
 * and cancel actions, and either one closes the box.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZenvoDor;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// A popup question over the darkened screens below it. Select accepts and raises Accepted;
    /// cancel just closes it.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;
        string prompt;

        #endregion

        #region Events

        /// <summary>
        /// Raised with the index of the player whose press accepted, before the box exits; cancel
        /// raises nothing.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;

        #endregion

        #region Initialization

        /// <summary>
        /// A box with the OK and Cancel prompt.
        /// </summary>
        public MessageBoxScreen(string message)
            : this(message, "\u0080 OK  \u0081 Cancel")
        {
        }

        public MessageBoxScreen(string message, string prompt)
        {
            this.message = message;
            this.prompt = prompt;

            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        #endregion

        #region Handle Input

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;

            if (MenuScreen.SelectAction.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                // With no subscriber, an accept only closes the box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
            else if (MenuScreen.CancelAction.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                ExitScreen();
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// The message in the middle of the screen and the button prompt a line below it, both
        /// outlined.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            SpriteFont buttonFont = ScreenManager.GetButtonFont;
            Viewport viewport = GraphicsDevice.Viewport;
            float scale = viewport.Width / 1280f;
            Color color = Color.White * TransitionAlpha;

            Vector2 messagePosition = new Vector2(viewport.Width, viewport.Height) / 2;
            Vector2 messageOrigin = font.MeasureString(message) / 2;
            // The prompt sits below the centred message by half the message height plus one line
            // of the button font, all times scale: a 40-pixel-high message with 30-pixel line
            // spacing at scale 1 puts the prompt 50 pixels below the centre.
            Vector2 promptPosition = messagePosition + new Vector2(0, scale * (messageOrigin.Y + buttonFont.LineSpacing));
            Vector2 promptOrigin = buttonFont.MeasureString(prompt) / 2;

            // Two thirds of the transition alpha, so the screens beneath darken as the box fades
            // in.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            spriteBatch.Begin();

            // Each outline call comes before its text, so the text is drawn over it.
            DrawString(2, spriteBatch, font, message, messagePosition, messageOrigin, scale);
            spriteBatch.DrawString(font, message, messagePosition, color, 0, messageOrigin, scale, SpriteEffects.None, 0);
            DrawString(1, spriteBatch, ScreenManager.GetButtonBkgndFont, prompt, promptPosition, promptOrigin, scale);
            spriteBatch.DrawString(buttonFont, prompt, promptPosition, color, 0, promptOrigin, scale, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        #endregion
    }
}
