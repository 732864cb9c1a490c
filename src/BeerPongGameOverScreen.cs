/*
 * Shows the end-of-match summary as a popup over the beer pong game, with both teams side by side
 * and a winner badge over the winning column. The constructor loads fonts and textures through the
 * parent game's content manager and builds three input actions. HandleInput checks rematch, then
 * exit, then buy; the first two return at once, so only one of them acts per frame. Draw rebuilds
 * the whole layout every frame from the current viewport size, reading the teams straight from the
 * parent. Text is scaled against a 1280-pixel-wide reference.
 */
using System;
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
    /// The game over screen comes up over the top of the game,
    /// showing a summary of both teams and offering a rematch or a return to the menus.
    /// </summary>
    class BeerPongGameOverScreen : MenuScreen
    {
        /// <summary>
        /// Polled in HandleInput. Rematch takes X or Back, exit takes A, Start or Enter, and buy
        /// takes Y; the prompt line drawn at the end of Draw lists the same choices.
        /// </summary>
        InputAction rematchBeerpong;
        InputAction exitBeerpong;
        InputAction buyBeerpong;

        #region Fields

        /// <summary>
        /// The beer pong game beneath this popup. It supplies the content manager, the screen
        /// manager's fonts and the team list read in Draw, and its ResetTeams is called on rematch.
        /// </summary>
        BeerPong parent;

        SpriteFont GameOverFont;
        SpriteFont GameSummaryFont;
        /// <summary>
        /// Used only to measure and draw the prompt line at the bottom of the panel.
        /// </summary>
        SpriteFont GameOverChooseFont;
        SpriteFont PlayerTextFont;

        Texture2D GameOverBackground;
        /// <summary>
        /// Drawn centred over whichever column holds the winning team.
        /// </summary>
        Texture2D GameOverWinner;
        #endregion


        #region Initialization



        /// <summary>
        /// The game over menu screen
        /// </summary>
        public BeerPongGameOverScreen(BeerPong beerpongParent)
            : base("")
        {
            parent = beerpongParent;
            GameOverFont = parent.ScreenManager.Font;
            // ContentManager hands back its cached instance for a repeated asset name, so changing
            // Spacing here also changes that font for anything else that loaded it through the
            // same manager.
            GameSummaryFont = beerpongParent.content.Load<SpriteFont>("Fonts/GameSummaryFont");
            GameSummaryFont.Spacing = 0;
            GameOverChooseFont = parent.ScreenManager.GetButtonFont;
            GameOverBackground = beerpongParent.content.Load<Texture2D>("Beerpong/BeerpongGameOverBKGND");
            GameOverWinner = beerpongParent.content.Load<Texture2D>("Beerpong/BeerpongWinner");
            PlayerTextFont = beerpongParent.content.Load<SpriteFont>("Fonts/Motorwerk50");
            PlayerTextFont.Spacing = -7;
            // The lone entry sends selection to the base class's OnCancel handler.
            MenuEntry pressAEntry = new MenuEntry("Press A");
            pressAEntry.Selected += OnCancel;
            MenuEntries.Add(pressAEntry);

            // Transition on over a short time and off immediately.
            TransitionOnTime = TimeSpan.FromMilliseconds(600);
            // A zero off-time means the popup disappears at once when it exits, with no fade.
            TransitionOffTime = TimeSpan.FromMilliseconds(0);

            // Pop-up over the top of the game.
            IsPopup = true;

            // Rematch: gamepad X or Back, keyboard X.
            rematchBeerpong = new InputAction(
                new Buttons[] { Buttons.X, Buttons.Back },
                new Keys[] { Keys.X }, true);
            // Exit to menus: gamepad A or Start, keyboard A or Enter.
            exitBeerpong = new InputAction(
                new Buttons[] { Buttons.A, Buttons.Start },
                new Keys[] { Keys.A, Keys.Enter }, true);
            // Buy: Y on either device. HandleInput acts on it only in trial mode.
            buyBeerpong = new InputAction(
                new Buttons[] { Buttons.Y },
                new Keys[] { Keys.Y }, true);

         
        }

        #endregion

        #region Update and Draw



        /// <summary>
        /// The order matters: rematch is tested first, and both rematch and exit return, so a frame
        /// that fires either of them never reaches the buy check.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;

            // Start a rematch with the same teams.
            if (rematchBeerpong.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                // The teams are reset before this popup leaves. Only the popup exits, so the beer
                // pong screen beneath it carries on with the reset teams.
                parent.ResetTeams();
                ExitScreen(); 
                return;
            }
            
            if (exitBeerpong.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                // LoadingScreen.Load replaces the whole screen stack, the game included, with the
                // background, start and main menu screens; null leaves them without a controlling
                // player.
                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new StartScreen(), new MainMenuScreen());
                return;
            }

            // Respond if the user wants to purchase the full game content.
            if (buyBeerpong.Evaluate(input, ControllingPlayer, out playerIndex) && ScreenManager.isGameInTrialMode())
            {
                // Evaluate runs before the trial check, so in the full game a Y press is read but
                // ignored. Any nonzero result from GotoMarketplace is treated as a failure and
                // brings up the sign-in message.
                int result = ScreenManager.GotoMarketplace(playerIndex);
                if (result != 0)
                {
                    ScreenManager.PlayMenuDeclined();
                    var messageBox = new MessageBoxScreen("You need to be signed in to an Xbox Live\n profile in order to make purchases.", "\x80 OK");
                    ScreenManager.AddScreen(messageBox, ControllingPlayer);
                }
            }
        }

        /// <summary>
        /// All positions are fractions of the viewport. base.DrawString is called just before each
        /// matching spriteBatch.DrawString with the same text and origin, so the coloured text is
        /// drawn on top of what the base call draws.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            spriteBatch.Begin();

            // Text scale comes from width alone; for example a 1920-wide viewport gives 1.5 and a
            // 1280-wide one gives 1.0. The panel and positions scale with both width and height.
            float sizeAdjust = graphics.Viewport.Width / 1280.0f;
            string GameOverStr;
            // Index 0 is always drawn in the left column and index 1 in the right, whatever the
            // score.
            BeerPongTeam leftTeam = parent.beerPongTeams[0];
            BeerPongTeam rightTeam = parent.beerPongTeams[1];
            // Squaring TransitionPosition eases the title's movement. The offset is 0 when the
            // screen is fully on, and at TransitionPosition 0.5 it is 0.25.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            
            GameOverStr = "GAME OVER";

            Vector2 winCenterPoint = new Vector2(graphics.Viewport.Width / 2, 0.07f * graphics.Viewport.Height);
                 
            Vector2 gameOverOrigin = GameOverFont.MeasureString(GameOverStr) / 2f;
            // The title slides toward the top edge as the offset grows. At 720 pixels high it
            // rests at Y 50.4, and at offset 0.25 it sits at 37.8.
            winCenterPoint.Y -= transitionOffset * winCenterPoint.Y;
            base.DrawString(spriteBatch, GameOverFont, GameOverStr, winCenterPoint, gameOverOrigin, sizeAdjust);
            spriteBatch.DrawString(GameOverFont, GameOverStr, winCenterPoint, Color.Gold, 0, gameOverOrigin, sizeAdjust, SpriteEffects.None, 0);
            // Summary panel covering 80% of the width and 75% of the height. At 1280x720 it is x
            // 128, y 100, width 1024, height 540.
            Rectangle rect = new Rectangle((int)(0.1f*graphics.Viewport.Width), (int)(0.14f*graphics.Viewport.Height), (int)(0.8f*graphics.Viewport.Width), (int)(0.75f * graphics.Viewport.Height));
            spriteBatch.Draw(GameOverBackground, rect, Color.White);

            // Animated trial badge, drawn only in trial mode.
            if (ScreenManager.isGameInTrialMode())
            {
                string trialText = "Trial";
                double t = gameTime.TotalGameTime.TotalSeconds;
                // Scale pulses between 0.9 and 1.1. B swings between -0.5 and 0.7, and the float
                // Color constructor clamps the negative part to zero. All three channels are
                // multiplied by TransitionAlpha so the badge fades with the screen.
                double scale = 1.0 + (0.1 * Math.Sin(t * 1.1));
                double R = 0.7 + 0.3 * Math.Sin(t * 1.7);
                double G = 0.5 + 0.35 * Math.Sin(t * 1.5);
                double B = 0.1 + 0.6 * Math.Sin(t * 1.3);
                Color pColor = new Color(TransitionAlpha * (float)R, TransitionAlpha * (float)G,
                                        TransitionAlpha * (float)B);
                Vector2 trialPosition = new Vector2(0.2f*graphics.Viewport.Width, 0.13f*graphics.Viewport.Width);
                Vector2 trialOrigin = font.MeasureString(trialText) / 2f;

                base.DrawString(1,spriteBatch, font, trialText, trialPosition, trialOrigin, (float)scale * sizeAdjust*1.7f, Color.Black, -0.61086524f);
                spriteBatch.DrawString(font, trialText, trialPosition, pColor, -0.61086524f, trialOrigin, (float)scale * sizeAdjust*1.7f, SpriteEffects.None, 0);
            }

            // Row labels are right-aligned at 35% of the width, the left team's column is centred
            // at 50% and the right team's at 73%.
            int teamSummaryStart = (int)(0.35f * graphics.Viewport.Width);
            int teamSummaryCenter = (int)(0.5f*graphics.Viewport.Width);
            int teamSummaryMiddle = (int) (0.73f * graphics.Viewport.Width);
            int teamSummaryOffset = (int)(0.315f * graphics.Viewport.Height);  
            // Rows step down the screen. At 720 high the rows fall at 226, 269, 319, 369, 419, 469
            // and 530, with the larger gap before the WINNER row.
            int Ysummary1 = teamSummaryOffset;
            int Ysummary2 = Ysummary1 + (int)(0.06f * graphics.Viewport.Height);
            int Ysummary3 = Ysummary2 + (int)(0.07f * graphics.Viewport.Height);
            int Ysummary4 = Ysummary3 + (int)(0.07f * graphics.Viewport.Height);
            int Ysummary5 = Ysummary4 + (int)(0.07f * graphics.Viewport.Height);
            int Ysummary6 = Ysummary5 + (int)(0.07f * graphics.Viewport.Height);
            int Ysummary7 = Ysummary6 + (int)(0.085f * graphics.Viewport.Height);

            Vector2 WinnerPosition;
            int winningTeamNbr;
            // Only a strictly higher left score puts the winner on the left, so a tie marks the
            // right column, index 1, as the winner.
            if (leftTeam.score > rightTeam.score)
            {
                WinnerPosition = new Vector2(teamSummaryCenter, 0.23f * graphics.Viewport.Height);
                winningTeamNbr = 1;
            }
            else
            {
                WinnerPosition = new Vector2(teamSummaryMiddle, 0.23f * graphics.Viewport.Height);
                winningTeamNbr = 2;   
            }
            
            // The badge is centred on its own middle at 23% of the height, scaled by 1.15 times
            // sizeAdjust.
            spriteBatch.Draw(GameOverWinner,WinnerPosition,null,Color.White,0,new Vector2(GameOverWinner.Width/2,GameOverWinner.Height/2),1.15f*sizeAdjust,SpriteEffects.None,0);

            Color orange = new Color(255,153,00);
            Color yellow = Color.Yellow;
            Color green = new Color(0, 200, 00);
            // The origin's X is the full text width and its Y is half the height. This puts the
            // label's right edge on teamSummaryStart and centres it vertically on its row.
            Vector2 Origin = GameSummaryFont.MeasureString("GAMETIME:");
            Origin.Y -= 0.5f*Origin.Y;
            base.DrawString(1,spriteBatch, GameSummaryFont, "GAMETIME:", new Vector2( teamSummaryStart, Ysummary3) , Origin, sizeAdjust);
            spriteBatch.DrawString(GameSummaryFont, "GAMETIME:", new Vector2(teamSummaryStart, Ysummary3), orange, 0, Origin, sizeAdjust, SpriteEffects.None, 0);
            Origin = GameSummaryFont.MeasureString("SHOTS TAKEN:");
            Origin.Y -= 0.5f*Origin.Y;
            base.DrawString(1,spriteBatch, GameSummaryFont, "SHOTS TAKEN:", new Vector2(teamSummaryStart, Ysummary4), Origin, sizeAdjust);
            spriteBatch.DrawString(GameSummaryFont, "SHOTS TAKEN:", new Vector2(teamSummaryStart, Ysummary4), orange, 0, Origin, sizeAdjust, SpriteEffects.None, 0);
            Origin = GameSummaryFont.MeasureString("TOTAL SCORE:");
            Origin.Y -= 0.5f*Origin.Y;
            base.DrawString(1,spriteBatch, GameSummaryFont, "TOTAL SCORE:", new Vector2(teamSummaryStart, Ysummary5), Origin, sizeAdjust);
            spriteBatch.DrawString(GameSummaryFont, "TOTAL SCORE:", new Vector2(teamSummaryStart, Ysummary5), orange, 0, Origin, sizeAdjust, SpriteEffects.None, 0);
            Origin = GameSummaryFont.MeasureString("ACCURACY:");
            Origin.Y -= 0.5f * Origin.Y;
            base.DrawString(1,spriteBatch, GameSummaryFont, "ACCURACY:", new Vector2(teamSummaryStart, Ysummary6), Origin, sizeAdjust);
            spriteBatch.DrawString(GameSummaryFont, "ACCURACY:", new Vector2(teamSummaryStart, Ysummary6), orange, 0, Origin, sizeAdjust, SpriteEffects.None, 0);


            // Left team's column. Each value is centred on teamSummaryCenter by using half its
            // measured size as the origin.
            string summary = leftTeam.teamName;
            Origin = 0.5f * GameSummaryFont.MeasureString(summary);
            base.DrawString(1,spriteBatch, GameSummaryFont, summary, new Vector2(teamSummaryCenter, Ysummary1), Origin, 1.25f * sizeAdjust);
            spriteBatch.DrawString(GameSummaryFont, summary, new Vector2(teamSummaryCenter, Ysummary1), orange, 0, Origin, 1.25f * sizeAdjust, SpriteEffects.None, 0);

            // The player list is drawn at 0.8 scale, and the base call is given its own colour
            // here.
            summary = leftTeam.GetPlayerStrings();
            Origin = 0.5f * GameSummaryFont.MeasureString(summary);
            base.DrawString(1,spriteBatch, GameSummaryFont, summary, new Vector2(teamSummaryCenter, Ysummary2), Origin, 0.8f * sizeAdjust, new Color(74, 12, 0));
            spriteBatch.DrawString(GameSummaryFont, summary, new Vector2(teamSummaryCenter, Ysummary2), new Color(204, 50, 50), 0, Origin, 0.8f * sizeAdjust, SpriteEffects.None, 0);

            // Formats the time as minutes, seconds and milliseconds from the TimeSpan parts. Hours
            // are dropped, so 1h 02m 05.3s shows as 02:05:300.
            summary = leftTeam.totalTime.Minutes.ToString("D2") + ":" + leftTeam.totalTime.Seconds.ToString("D2") + ":" + leftTeam.totalTime.Milliseconds.ToString("D3");
            Origin = 0.5f*GameSummaryFont.MeasureString(summary);
            base.DrawString(1,spriteBatch, GameSummaryFont, summary, new Vector2(teamSummaryCenter, Ysummary3), Origin, sizeAdjust);
            spriteBatch.DrawString(GameSummaryFont, summary, new Vector2(teamSummaryCenter, Ysummary3), yellow, 0, Origin, sizeAdjust, SpriteEffects.None, 0);

            summary = leftTeam.nbrOfThrows.ToString();
            Origin = 0.5f*GameSummaryFont.MeasureString(summary);
            base.DrawString(1, spriteBatch, GameSummaryFont, summary, new Vector2(teamSummaryCenter, Ysummary4), Origin, sizeAdjust);
            spriteBatch.DrawString(GameSummaryFont, summary, new Vector2(teamSummaryCenter, Ysummary4), yellow, 0, Origin, sizeAdjust, SpriteEffects.None, 0);

            summary = leftTeam.score.ToString();
            Origin = 0.5f * GameSummaryFont.MeasureString(summary);
            base.DrawString(1,spriteBatch, GameSummaryFont, summary, new Vector2(teamSummaryCenter, Ysummary5), Origin, sizeAdjust);
            spriteBatch.DrawString(GameSummaryFont, summary, new Vector2(teamSummaryCenter, Ysummary5), yellow, 0, Origin, sizeAdjust, SpriteEffects.None, 0);

            float accuracy;
            // Accuracy is score per throw as a percentage; a score of 6 from 15 throws shows
            // 40.0%. With zero throws it shows 0.0% rather than the infinity or NaN that float
            // division by zero would give.
            if (leftTeam.nbrOfThrows != 0)
            {
                accuracy = 100f * leftTeam.score / leftTeam.nbrOfThrows;
            }
            else
            {
                accuracy = 0f;
            }
            summary = accuracy.ToString("F1") +"%";
            Origin = 0.5f * GameSummaryFont.MeasureString(summary);
            base.DrawString(1,spriteBatch, GameSummaryFont, summary, new Vector2(teamSummaryCenter, Ysummary6), Origin, sizeAdjust);
            spriteBatch.DrawString(GameSummaryFont, summary, new Vector2(teamSummaryCenter, Ysummary6), yellow, 0, Origin, sizeAdjust, SpriteEffects.None, 0);

            // WINNER is drawn under at most one column, chosen by winningTeamNbr.
            if (winningTeamNbr == 1)
            {
                summary = "WINNER";
                Origin = 0.5f * GameSummaryFont.MeasureString(summary);
                base.DrawString(1,spriteBatch, GameSummaryFont, summary, new Vector2(teamSummaryCenter, Ysummary7), Origin, 1.5f * sizeAdjust);
                spriteBatch.DrawString(GameSummaryFont, summary, new Vector2(teamSummaryCenter, Ysummary7), green, 0, Origin, 1.5f * sizeAdjust, SpriteEffects.None, 0);
            }
            

            // Right team's column mirrors the left, centred on teamSummaryMiddle.
            summary = rightTeam.teamName;
            Origin = 0.5f * GameSummaryFont.MeasureString(summary);
            base.DrawString(1,spriteBatch, GameSummaryFont, summary, new Vector2(teamSummaryMiddle, Ysummary1), Origin, 1.25f * sizeAdjust);
            spriteBatch.DrawString(GameSummaryFont, summary, new Vector2(teamSummaryMiddle, Ysummary1), orange, 0, Origin, 1.25f * sizeAdjust, SpriteEffects.None, 0);

            summary = rightTeam.GetPlayerStrings();
            Origin = 0.5f * GameSummaryFont.MeasureString(summary);
            base.DrawString(1, spriteBatch, GameSummaryFont, summary, new Vector2(teamSummaryMiddle, Ysummary2), Origin, 0.8f * sizeAdjust, new Color(74, 12, 0));
            spriteBatch.DrawString(GameSummaryFont, summary, new Vector2(teamSummaryMiddle, Ysummary2), new Color(204, 50, 50), 0, Origin, 0.8f * sizeAdjust, SpriteEffects.None, 0);

            summary = rightTeam.totalTime.Minutes.ToString("D2") + ":" + rightTeam.totalTime.Seconds.ToString("D2") + ":" + rightTeam.totalTime.Milliseconds.ToString("D3");
            Origin = 0.5f * GameSummaryFont.MeasureString(summary);
            base.DrawString(1,spriteBatch, GameSummaryFont, summary, new Vector2(teamSummaryMiddle, Ysummary3), Origin, sizeAdjust);
            spriteBatch.DrawString(GameSummaryFont, summary, new Vector2(teamSummaryMiddle, Ysummary3), yellow, 0, Origin, sizeAdjust, SpriteEffects.None, 0);

            summary = rightTeam.nbrOfThrows.ToString();
            Origin = 0.5f * GameSummaryFont.MeasureString(summary);
            base.DrawString(1,spriteBatch, GameSummaryFont, summary, new Vector2(teamSummaryMiddle, Ysummary4), Origin, sizeAdjust);
            spriteBatch.DrawString(GameSummaryFont, summary, new Vector2(teamSummaryMiddle, Ysummary4), yellow, 0, Origin, sizeAdjust, SpriteEffects.None, 0);

            summary = rightTeam.score.ToString();
            Origin = 0.5f * GameSummaryFont.MeasureString(summary);
            base.DrawString(1,spriteBatch, GameSummaryFont, summary, new Vector2(teamSummaryMiddle, Ysummary5), Origin, sizeAdjust);
            spriteBatch.DrawString(GameSummaryFont, summary, new Vector2(teamSummaryMiddle, Ysummary5), yellow, 0, Origin, sizeAdjust, SpriteEffects.None, 0);

            // Same zero-throw guard as for the left team.
            if (rightTeam.nbrOfThrows != 0)
            {
                accuracy = 100f * rightTeam.score / rightTeam.nbrOfThrows;
            }
            else
            {
                accuracy = 0f;
            }
            summary = accuracy.ToString("F1") + "%";
            Origin = 0.5f * GameSummaryFont.MeasureString(summary);
            base.DrawString(1,spriteBatch, GameSummaryFont, summary, new Vector2(teamSummaryMiddle, Ysummary6), Origin, sizeAdjust);
            spriteBatch.DrawString(GameSummaryFont, summary, new Vector2(teamSummaryMiddle, Ysummary6), yellow, 0, Origin, sizeAdjust, SpriteEffects.None, 0);



            if (winningTeamNbr == 2)
            {
                summary = "WINNER";
                Origin = 0.5f * GameSummaryFont.MeasureString(summary);
                base.DrawString(1,spriteBatch, GameSummaryFont, summary, new Vector2(teamSummaryMiddle, Ysummary7), Origin, 1.5f * sizeAdjust);
                spriteBatch.DrawString(GameSummaryFont, summary, new Vector2(teamSummaryMiddle, Ysummary7), green, 0, Origin, 1.5f * sizeAdjust, SpriteEffects.None, 0);
            }


            

            // The base call draws with the button background font, but the origin is measured with
            // GameOverChooseFont, so both layers line up on the second font's size.
            SpriteFont sFont = ScreenManager.GetButtonBkgndFont;

            // The buy choice is listed only in trial mode, the same condition HandleInput checks
            // before acting on Y.
            summary = ScreenManager.isGameInTrialMode() ? "\x83 Buy Game \x80 Done  \x82 Rematch" : "\x80 Done  \x82 Rematch";
            // Using the full measured size as the origin puts the prompt's bottom-right corner at
            // 95% across and down the panel, which is x 1100.8 and y 613 at 1280x720.
            Vector2 promptOrigin = GameOverChooseFont.MeasureString(summary);
            Vector2 position = new Vector2((rect.X + (rect.Width * 0.95f)), (rect.Y + rect.Height * 0.95f));
            base.DrawString(1,spriteBatch, sFont, summary, position, promptOrigin, sizeAdjust * 0.9f);
            spriteBatch.DrawString(GameOverChooseFont, summary, position, Color.White, 0, promptOrigin, sizeAdjust * 0.9f, SpriteEffects.None, 0);
            

            spriteBatch.End();
        }
        #endregion
    }
}
