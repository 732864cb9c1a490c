/*
 * Waits on the background for A or Start on a pad, or Enter or Space, then plays the accept sound
 * and opens the main menu controlled by whoever pressed. Draw shows the title and a prompt whose
 * size pulses with the game clock.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
#endregion

namespace ZenvoDor
{
    /// <summary>
    /// The press-start screen over the background. A press opens the main menu for the pad, or
    /// the keyboard, that pressed; the screen stays under the menu and shows again when Back
    /// closes it.
    /// </summary>
    class StartScreen : GameScreen
    {
        InputAction pressStart;

        public StartScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // The true argument limits the action to new presses, so a key that is merely held
            // down does not open the menu.
            pressStart = new InputAction(
                new Buttons[] { Buttons.A, Buttons.Start },
                new Keys[] { Keys.Enter, Keys.Space },
                true);
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;

            if (pressStart.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                ScreenManager.PlayMenuAccept();
                // Passing playerIndex makes the menu, and the lobby opened from it, answer to that
                // pad; the lobby tests see pad 1 as the lobby's controlling player.
                ScreenManager.AddScreen(new MainMenuScreen(), playerIndex);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.GetHugeFont;
            SpriteFont buttonFont = ScreenManager.GetButtonFont;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            float scale = viewport.Width / 1280f;

            string title = "Beer Pong";
            // Title at 35 percent of the height and prompt at 70, both centred horizontally by
            // half-size origins.
            Vector2 titlePosition = new Vector2(viewport.Width / 2, 0.35f * viewport.Height);
            Vector2 titleOrigin = font.MeasureString(title) / 2;

            // The prompt pulses so it reads as waiting for a press.
            string prompt = "Press \u0080 or Start";
            // Scale factor between 0.95 and 1.05 that repeats every 2π/5 seconds, about 1.26
            // seconds.
            float pulsate = 1 + 0.05f * (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 5);
            Vector2 promptPosition = new Vector2(viewport.Width / 2, 0.7f * viewport.Height);
            Vector2 promptOrigin = buttonFont.MeasureString(prompt) / 2;

            spriteBatch.Begin();

            DrawString(3, spriteBatch, font, title, titlePosition, titleOrigin, scale);
            spriteBatch.DrawString(font, title, titlePosition, Color.Gold * TransitionAlpha, 0,
                                   titleOrigin, scale, SpriteEffects.None, 0);
            // The outline and the text get the same pulsing scale, so they stay lined up.
            DrawString(1, spriteBatch, ScreenManager.GetButtonBkgndFont, prompt, promptPosition, promptOrigin, scale * pulsate);
            spriteBatch.DrawString(buttonFont, prompt, promptPosition, Color.White * TransitionAlpha, 0,
                                   promptOrigin, scale * pulsate, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
