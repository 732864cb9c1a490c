/*
 * Plays back recorded shot data from ReplayData inside the shared kitchen scene, with an overview
 * graphic and a HUD showing the clock, player text and play or pause prompts. Update advances the
 * replay only while the screen is active, and turns table and cup hits into bounce sounds scaled
 * by velocity. HandleInput checks pause, exit and play/pause in that order and passes any other
 * input to ReplayData. ReplayData also supplies the view, ball and cup positions that Draw uses.
 * The kitchen comes from the caller; this screen's own ContentManager loads the fonts and is
 * passed to Overview.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using System;
using Microsoft.Xna.Framework.Audio;

using GameStateManagement;

namespace ZenvoDor
{
    class ReplayScreen : MiniGame
    {
        public ContentManager content;

        public SpriteFont debugFont;
        SpriteFont timeFont;
        SpriteFont playerNameFont;
        SpriteFont buttonFontBkgnd;
        SpriteFont buttonFont;
        SpriteFont hugeFont;

        Matrix projection;
        /// <summary>
        /// Owned by the caller; Unload leaves it loaded.
        /// </summary>
        QualaFenKitchen kitchen;
        Overview overview;
        ReplayData replayData;

        /// <summary>
        /// Ranges from 0 when uncovered to 1 when fully covered, and drives the darkening at the
        /// end of Draw.
        /// </summary>
        float pauseAlpha;

        InputAction pauseAction;
        InputAction playReplayAction;
        InputAction exitReplayAction;

        public ReplayScreen(ReplayData replayData, QualaFenKitchen kitchen)
        {
            this.replayData = replayData;
            this.kitchen = kitchen;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            
            // Start belongs to both the pause and play/pause actions, but HandleInput checks pause
            // first, so Start always opens the pause menu.
            pauseAction = new InputAction(
                  new Buttons[] { Buttons.Start, Buttons.Back },
                  new Keys[] { Keys.Escape },
                  true);

            playReplayAction = new InputAction(
                  new Buttons[] { Buttons.Start, Buttons.A },
                  new Keys[] { Keys.A, Keys.Space },
                  true);

            exitReplayAction = new InputAction(
                 new Buttons[] { Buttons.B, Buttons.X },
                 new Keys[] { Keys.X, Keys.B },
                 true);  
        }

        public override void Activate(bool instancePreserved)
        {
            if (!instancePreserved)
            {
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");

                debugFont = content.Load<SpriteFont>("debugfont");
                timeFont = content.Load<SpriteFont>("Fonts/QuartzMS");
                timeFont.Spacing = -3f;
                playerNameFont = content.Load<SpriteFont>("Fonts/Motorwerk50");
                playerNameFont.Spacing = -7f;
                buttonFont = ScreenManager.GetButtonFont;
                buttonFontBkgnd = ScreenManager.GetButtonBkgndFont;
                hugeFont = ScreenManager.GetHugeFont;

                // Fixed 5:3 aspect ratio with a 45-degree field of view and a depth range of 0.5
                // to 100.
                projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45f), 1.66666666f, 0.5f, 100f);

                overview = new Overview(content, ScreenManager);
                // once the load has finished, we use ResetElapsedTime to tell the game's
                // timing mechanism that we have just finished a very long frame, and that
                // it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }            
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        public override void Unload()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false keeps the screen from transitioning off when the pause menu covers it;
            // pauseAlpha dims it instead.
            base.Update(gameTime, otherScreenHasFocus, false);

            // Steps of 1/32 per update, so a full fade in or out takes 32 updates, about half a
            // second at 60 updates per second.
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            // While the screen is inactive, the replay clock does not advance and no bounce sounds
            // play.
            if (IsActive)
            {
                bool hitTable, hitCup;
                float velocity;
                replayData.Update(gameTime, out hitTable, out hitCup, out velocity);

                if (hitTable)
                {
                    ScreenManager.PlayTableBounceSound(velocity);
                }

                if (hitCup)
                {
                    ScreenManager.PlayCupBounceSound(velocity);
                }
            }
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up the inputs for the active player profile.
            int playerIndex = (int)ControllingPlayer.Value;
            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                        input.GamePadWasConnected[playerIndex];

            PlayerIndex localPlayerIndex;

            if (pauseAction.Evaluate(input, ControllingPlayer, out localPlayerIndex) ||
                gamePadDisconnected)
            {
                // Returning at once means no other action or replay input is handled in the same
                // update.
                ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
                return;
            }

            if (exitReplayAction.Evaluate(input, ControllingPlayer, out localPlayerIndex))
            {
                ExitScreen();
                return;
            }

            if (playReplayAction.Evaluate(input, ControllingPlayer, out localPlayerIndex))
            {
                replayData.togglePlayPause();
                return;
            }

            // Reached only when none of the three actions fired.
            replayData.HandleInput(keyboardState, gamePadState);
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.GreenYellow);

            Viewport vp = GraphicsDevice.Viewport;
            float screenScaling = vp.Width / 1280f;

            string text, timeStr;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();
            // Set after Begin because a default SpriteBatch applies its own states only at End;
            // the 3D models need depth testing and opaque blending.
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.BlendState = BlendState.Opaque;

            Matrix view = replayData.getView();
            Vector3 viewVector = replayData.viewVector();

            kitchen.Draw(view, projection, viewVector);
            kitchen.DrawReplayCups(replayData.cupsPos, view, projection, viewVector);
            kitchen.DrawBall(replayData.getBallPos(), view, projection, viewVector);
            // Depth testing is turned off again before the 2D overlays.
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            TimeSpan time = TimeSpan.FromMilliseconds((float)replayData.time);
            // Shows seconds and milliseconds only; 12345 ms reads "12:345", and whole minutes are
            // dropped, so 65000 ms reads "05:000".
            timeStr = time.Seconds.ToString("D2") + ":" + time.Milliseconds.ToString("D3");

            overview.Draw(spriteBatch, replayData.getBallPos(), replayData.cupsPos);

            // The R marker appears whenever drawR returns true, and always while the screen is
            // inactive.
            if (replayData.drawR(gameTime) || !IsActive)
            {
                text = "R";
                // Inset from the top-right corner by 15% of the height, e.g. (1172, 108) on a
                // 1280x720 viewport.
                Vector2 pos = new Vector2(vp.Width - 0.15f*vp.Height, 0.15f*vp.Height);
                Vector2 origin = hugeFont.MeasureString(text) / 2;
                DrawString(2, spriteBatch, hugeFont, text, pos, origin, screenScaling);
                spriteBatch.DrawString(hugeFont, text, pos, Color.White, 0, origin, screenScaling, 0, 0);
            }

            string playerName = replayData.GetPlayerText();

            Vector2 position = new Vector2(vp.Width / 2, 0.86f * vp.Height);
            string quitText;

            if (replayData.isReplayPlaying())
                quitText = "\u0080 Pause  \u0082 Done";
            else
                quitText = "\u0080 Play  \u0082 Done";

            // The origin is measured with buttonFont and reused for the background-font layer, so
            // both layers center on the same point.
            Vector2 origin2 = buttonFont.MeasureString(quitText) / 2;
            DrawString(1, spriteBatch, buttonFontBkgnd, quitText, position, origin2, screenScaling);
            spriteBatch.DrawString(buttonFont, quitText, position, Color.White, 0, origin2, screenScaling, 0, 0);
            Vector2 timePos =new Vector2(0.93f*vp.Width, 0.92f*vp.Height);
            // Using the full width and half the height as the origin right-aligns the clock at 93%
            // of the width and centers it vertically at 92% of the height.
            Vector2 timeOrigin = timeFont.MeasureString(timeStr);
            timeOrigin.Y = 0.5f * timeOrigin.Y;
            spriteBatch.DrawString(timeFont, timeStr, timePos, new Color(0,135,0), 0, timeOrigin, screenScaling, 0, 0);

            Vector2 playerPos = new Vector2(vp.Width / 2, 0.92f * vp.Height);
            Vector2 playerNameOrigin = playerNameFont.MeasureString(playerName) / 2;
            spriteBatch.DrawString(playerNameFont, playerName, playerPos, new Color(102,204,50), 0, playerNameOrigin, screenScaling, 0, 0);

            spriteBatch.End();
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // Interpolates from the transition darkness toward black by half of pauseAlpha; a
                // fully transitioned-on, fully paused screen gets 0.5, a half-dark frame.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);
                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }
    }
}
