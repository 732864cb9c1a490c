/*
 * Shows the outcome of one throw as a popup over the match, and hands the turn back to the match
 * only when the player continues. The constructor captures the thrower's name before anything
 * changes. HandleInput then does one of two things: it calls the match's NextTurn with the hit cup
 * and exits, or it opens a ReplayScreen built from the trajectory's recorded shot, which leaves
 * this screen underneath to return to. Draw centres three outlined lines of text and scales them
 * with the screen width.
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
    /// The popup after a throw that doesn't end the match: hit or miss, and who threw.
    /// Continue ends the turn; Replay shows the throw again and comes back here.
    /// </summary>
    class BeerPongScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// The index in team.cups of the cup hit, or -1 for a miss.
        /// </summary>
        int cupHit;
        Trajectory trajectory;
        /// <summary>
        /// The team aimed at.
        /// </summary>
        BeerPongTeam team;
        /// <summary>
        /// Read once in the constructor, while the match's current team and player are still the
        /// ones who threw; after NextTurn they point at the next thrower.
        /// </summary>
        string throwerName;

        /// <summary>
        /// The true argument makes each action fire only on a new press, not while a key is held,
        /// so one press of A or Enter continues exactly once.
        /// </summary>
        InputAction continueAction;
        InputAction replayAction;

        #endregion

        #region Initialization

        public BeerPongScreen(int cupHit, Trajectory trajectory, BeerPongTeam team)
        {
            this.cupHit = cupHit;
            this.trajectory = trajectory;
            this.team = team;

            BeerPong parent = trajectory.parent;
            throwerName = parent.beerPongTeams[parent.currentTeam].GetCurrentPlayer().playerName;

            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.3);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            continueAction = new InputAction(
                new Buttons[] { Buttons.A },
                new Keys[] { Keys.A, Keys.Enter },
                true);
            replayAction = new InputAction(
                new Buttons[] { Buttons.X },
                new Keys[] { Keys.X },
                true);
        }

        #endregion

        #region Handle Input

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;

            if (continueAction.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                ScreenManager.PlayMenuAccept();
                // Until Continue the hit cup is still in team.cups. NextTurn receives its index
                // (or -1 for a miss) and the target team, and takes the turn on; this screen then
                // closes.
                trajectory.parent.NextTurn(cupHit, team);
                ExitScreen();
            }
            else if (replayAction.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                // Built while the hit cup still stands, so the replay shows it.
                ReplayData replayData = new ReplayData(trajectory.parent.beerPongTeams, trajectory.replayShot,
                                                       trajectory.replaySound, team.teamNumber);
                replayData.SetPlayerText(throwerName);

                // ReplayScreen reads its controls from the pad that asked for it.
                ScreenManager.AddScreen(new ReplayScreen(replayData, trajectory.parent.kitchen), playerIndex);
            }
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont hugeFont = ScreenManager.GetHugeFont;
            SpriteFont font = ScreenManager.Font;
            SpriteFont buttonFont = ScreenManager.GetButtonFont;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // Layout is sized for a 1280-pixel-wide screen: a 1920-wide viewport gives scale 1.5
            // for every string.
            float scale = viewport.Width / 1280f;

            // Dims what lies below by a third of this screen's transition alpha, half of what
            // MessageBoxScreen passes, so more of the table shows through.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha / 3);

            string result = cupHit >= 0 ? "HIT!" : "MISS";
            string thrower = throwerName + " threw";
            string prompt = "\u0080 Continue  \u0082 Replay";

            // Lines sit at 40, 55 and 65 percent of the height; on 1280 by 720 the result is
            // centred at (640, 288).
            Vector2 resultPosition = new Vector2(viewport.Width / 2, 0.4f * viewport.Height);
            // Each origin is half the unscaled measured size, and SpriteBatch applies the origin
            // before scaling, so the text stays centred on its position at any scale.
            Vector2 resultOrigin = hugeFont.MeasureString(result) / 2;
            Vector2 throwerPosition = new Vector2(viewport.Width / 2, 0.55f * viewport.Height);
            Vector2 throwerOrigin = font.MeasureString(thrower) / 2;
            Vector2 promptPosition = new Vector2(viewport.Width / 2, 0.65f * viewport.Height);
            Vector2 promptOrigin = buttonFont.MeasureString(prompt) / 2;
            Color resultColor = (cupHit >= 0 ? Color.Gold : Color.OrangeRed) * TransitionAlpha;

            spriteBatch.Begin();

            // Each helper call comes before its DrawString, because SpriteBatch in its default
            // mode draws in call order and the coloured text must land on top.
            DrawString(3, spriteBatch, hugeFont, result, resultPosition, resultOrigin, scale);
            spriteBatch.DrawString(hugeFont, result, resultPosition, resultColor, 0, resultOrigin, scale, 0, 0);
            DrawString(2, spriteBatch, font, thrower, throwerPosition, throwerOrigin, scale);
            spriteBatch.DrawString(font, thrower, throwerPosition, Color.White * TransitionAlpha, 0, throwerOrigin, scale, 0, 0);
            DrawString(1, spriteBatch, ScreenManager.GetButtonBkgndFont, prompt, promptPosition, promptOrigin, scale);
            spriteBatch.DrawString(buttonFont, prompt, promptPosition, Color.White * TransitionAlpha, 0, promptOrigin, scale, 0, 0);

            spriteBatch.End();
        }

        #endregion
    }
}
