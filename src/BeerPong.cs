/*
 * Runs one match. Activate builds the kitchen, the two BeerPongTeam racks, Trajectory, PowerMeter
 * and the CPU thrower. Each frame, Update then either flies the ball, runs the power meter, or
 * lets a CPU throw after a one-second wait. A human aims with the stick or the arrow keys and
 * presses throw twice: once to start the meter, and once to release at the power it shows.
 * Trajectory reads beerPongTeams, currentTeam and otherTeam directly, calls StopBall when the
 * throw ends and opens the next screen; NextTurn then removes the hit cup and swaps the throwing
 * team.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenvoDor
{
    /// <summary>
    /// The match screen: two teams take turns throwing at each other's racks in the kitchen.
    /// A human aims and throws from the pad of the player whose turn it is; a CPU throws by
    /// itself. Trajectory flies the ball and adds the result screen when it stops.
    /// </summary>
    class BeerPong : MiniGame
    {
        #region Fields

        /// <summary>
        /// Created in Activate only when still null and released as a whole in Unload, so every
        /// asset loaded through it goes with it.
        /// </summary>
        public ContentManager content;
        /// <summary>
        /// Index 0 is team 1 and index 1 is team 2, as built in Activate; Trajectory reads this
        /// list and the two indices directly.
        /// </summary>
        public List<BeerPongTeam> beerPongTeams;
        /// <summary>
        /// Indices into beerPongTeams of the team that throws and of the team it aims at.
        /// </summary>
        public int currentTeam;
        public int otherTeam;

        /// <summary>
        /// The rosters given to the constructor, kept until Activate builds the teams from them.
        /// </summary>
        List<BeerPongPlayer> team1Players;
        List<BeerPongPlayer> team2Players;

        public QualaFenKitchen kitchen;
        Trajectory trajectory;
        PowerMeter powerMeter;
        Overview overview;
        PlayerCPU playerCPU;
        SpriteFont playerNameFont;
        /// <summary>
        /// Built once in Activate from the viewport aspect ratio; Draw only recomputes the view
        /// matrix.
        /// </summary>
        Matrix projection;

        /// <summary>
        /// ballFlying is set by Throw and cleared by StopBall; powerRunning is set by the first
        /// throw press and cleared by Throw or ResetBall. Update tests ballFlying before
        /// powerRunning, so at most one of the flight and the meter advances in a frame.
        /// </summary>
        bool ballFlying;
        bool powerRunning;
        /// <summary>
        /// The aim in degrees: sideways in the thrower's own view (positive to the right) and
        /// elevation 45 ± 20, the range PlayerCPU keeps too.
        /// </summary>
        float sideways;
        float elevation;
        /// <summary>
        /// Time the CPU has waited this turn; ResetBall puts it back to zero.
        /// </summary>
        TimeSpan cpuWait;
        /// <summary>
        /// 0 when uncovered and 1 when fully darkened; it moves by 1/32 a frame, so a full fade
        /// takes 32 frames.
        /// </summary>
        float pauseAlpha;

        InputAction pauseAction;
        InputAction throwAction;

        #endregion

        #region Initialization

        /// <summary>
        /// The team lists are only stored here; nothing that needs ScreenManager or content can be
        /// built until Activate.
        /// </summary>
        public BeerPong(List<BeerPongPlayer> team1, List<BeerPongPlayer> team2)
        {
            team1Players = team1;
            team2Players = team2;

            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Pause is evaluated for ControllingPlayer in HandleInput, while throw is evaluated
            // only for the pad of the player whose turn it is.
            pauseAction = new InputAction(
                new Buttons[] { Buttons.Start, Buttons.Back },
                new Keys[] { Keys.Escape },
                true);
            throwAction = new InputAction(
                new Buttons[] { Buttons.A },
                new Keys[] { Keys.A, Keys.Space },
                true);
        }

        public override void Activate(bool instancePreserved)
        {
            // When the instance is preserved, the match keeps its kitchen, teams and racks as they
            // were.
            if (!instancePreserved)
            {
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");

                // The one kitchen of the match; ReplayScreen is handed the same instance.
                kitchen = new QualaFenKitchen(content);
                // Trajectory is handed this screen so it can read the teams, call StopBall and add
                // screens through ScreenManager.
                trajectory = new Trajectory(content, this);
                powerMeter = new PowerMeter(content, ScreenManager);
                overview = new Overview(content, ScreenManager);
                playerCPU = new PlayerCPU(ScreenManager.GetSettings());
                playerNameFont = content.Load<SpriteFont>("Fonts/Motorwerk50");

                beerPongTeams = new List<BeerPongTeam>();
                beerPongTeams.Add(new BeerPongTeam(1, team1Players));
                beerPongTeams.Add(new BeerPongTeam(2, team2Players));
                // ResetTeams needs trajectory and powerMeter to exist already: it lays each rack
                // through PosCups, then resets the ball and the meter.
                ResetTeams();

                // A 45-degree vertical field of view, with the near plane at 0.05 and the far
                // plane at 100, in the same units as the 2.43-long table.
                projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45f),
                    ScreenManager.GraphicsDevice.Viewport.AspectRatio, 0.05f, 100f);
            }
        }

        public override void Unload()
        {
            // Drops every asset this screen's ContentManager loaded.
            content.Unload();
        }

        #endregion

        #region Turns

        /// <summary>
        /// Trajectory calls this when the throw is over, before it adds the result screen.
        /// </summary>
        public void StopBall()
        {
            // Only the flag is cleared; the ball keeps its last position until ResetBall moves it.
            ballFlying = false;
        }

        /// <summary>
        /// Starts the match over: ten cups re-racked for each team, totals cleared and team 1 to
        /// throw.
        /// </summary>
        public void ResetTeams()
        {
            // ResetCups refills the list with ten zero vectors, so PosCups must follow it to give
            // the cups table positions.
            foreach (BeerPongTeam team in beerPongTeams)
            {
                team.ResetCups();
                team.ResetData();
                trajectory.PosCups(team);
            }

            currentTeam = 0;
            otherTeam = 1;
            ResetBall();
        }

        /// <summary>
        /// Ends the turn from the result screen: a hit cup (an index into the target's cups, or
        /// -1 for a miss) leaves the rack, which is laid again. The team that threw moves on to its
        /// next player, and the other team throws.
        /// </summary>
        public void NextTurn(int cupHit, BeerPongTeam target)
        {
            // A negative cupHit leaves the rack untouched, so a miss or a throw into one's own cup
            // only passes the turn.
            if (cupHit >= 0)
            {
                // RemoveAt shifts the later cups down one index. PosCups then re-lays the rack
                // only if 6 or 3 cups remain; otherwise the rest keep their places, so going from
                // 10 to 9 cups leaves a gap.
                target.cups.RemoveAt(cupHit);
                trajectory.PosCups(target);
            }

            // The thrower's rotation advances before the swap, so each team steps through its own
            // players on its own turns; two players on team 1 alternate on every other turn of the
            // match.
            beerPongTeams[currentTeam].SetNextPlayer();
            int thrower = currentTeam;
            currentTeam = otherTeam;
            otherTeam = thrower;

            ResetBall();
        }

        void ResetBall()
        {
            // StopBall comes first, so Update does not keep stepping the old flight while the ball
            // is moved back.
            StopBall();
            // Puts the ball at the start point of the team that throws next, which is also where
            // Draw places the camera.
            trajectory.ResetTrajectory(beerPongTeams[currentTeam]);
            powerMeter.ResetPower();
            powerRunning = false;
            // Each turn starts aimed straight ahead at 45 degrees of elevation.
            sideways = 0;
            elevation = 45;
            cpuWait = TimeSpan.Zero;
        }

        /// <summary>
        /// Throws from the current team. Team 2 faces the other way down the table, so its
        /// sideways angle turns over before it reaches Trajectory.
        /// </summary>
        void Throw(float sidewaysAngle, float elevationAngle, float power, GameTime gameTime)
        {
            BeerPongTeam thrower = beerPongTeams[currentTeam];

            // Example: aiming 10 degrees right, team 1 passes 10 and team 2 passes -10. Draw turns
            // the camera by the same rule, so right on screen is right at both ends of the table.
            trajectory.NewThrow(thrower, thrower.teamNumber == 1 ? sidewaysAngle : -sidewaysAngle,
                                elevationAngle, power, gameTime);
            // The meter stops at the released value, and powerRunning stays false through the
            // flight.
            powerRunning = false;
            ballFlying = true;
        }

        #endregion

        #region Update and Input

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false for coveredByOtherScreen keeps the base screen from transitioning off
            // under the pause menu; the darkening is done with pauseAlpha instead.
            base.Update(gameTime, otherScreenHasFocus, false);

            // The match darkens by 1/32 a frame while the pause menu covers it, as the replay does.
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            // While another screen has focus, such as the pause menu or the result screen, the
            // flight, the meter and the CPU wait all stand still.
            if (!IsActive)
                return;

            if (ballFlying)
            {
                // Trajectory gets the team being aimed at, not the thrower; it may call StopBall
                // and add a screen from inside this call.
                trajectory.Update(gameTime.ElapsedGameTime, beerPongTeams[otherTeam]);
            }
            else if (powerRunning)
            {
                powerMeter.UpdatePower(gameTime);
            }
            else if (beerPongTeams[currentTeam].GetCurrentPlayer().playerType == BeerPongPlayerType.CPU)
            {
                // The CPU takes a second before it throws, so the turn can be followed.
                cpuWait += gameTime.ElapsedGameTime;
                // Once the wait passes one second, the CPU throws in the same frame. Throw sets
                // ballFlying, so this branch does not run again until ResetBall clears it.
                if (cpuWait >= TimeSpan.FromSeconds(1))
                {
                    playerCPU.setNewThrow(beerPongTeams[otherTeam], beerPongTeams[currentTeam].teamNumber);
                    // getCPUalpha is an offset from 45 clamped to ±20, so elevation ends between
                    // 25 and 65, the same range the human aim is clamped to.
                    sideways = playerCPU.getCPUbeta();
                    elevation = 45 + playerCPU.getCPUalpha();
                    Throw(sideways, elevation, playerCPU.getCPUPower(), gameTime);
                }
            }
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;

            // Pause is checked before the turn test, so it still opens while the ball flies or a
            // CPU is throwing.
            if (pauseAction.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
                return;
            }

            BeerPongPlayer player = beerPongTeams[currentTeam].GetCurrentPlayer();
            // Humans cannot aim or throw during a flight or during a CPU turn.
            if (ballFlying || player.playerType == BeerPongPlayerType.CPU)
                return;

            // The current player's pad aims; the keyboard acts for every pad.
            KeyboardState keyboardState = input.CurrentKeyboardStates[(int)player.playerNbr];
            // Both states are read at the current player's index, so only that player's pad aims.
            GamePadState gamePadState = input.CurrentGamePadStates[(int)player.playerNbr];

            // Each arrow key adds 1 to the stick value; with the stick at rest, Left alone gives X
            // = -1.
            Vector2 aim = gamePadState.ThumbSticks.Left;
            if (keyboardState.IsKeyDown(Keys.Left))
                aim.X--;
            if (keyboardState.IsKeyDown(Keys.Right))
                aim.X++;
            if (keyboardState.IsKeyDown(Keys.Up))
                aim.Y++;
            if (keyboardState.IsKeyDown(Keys.Down))
                aim.Y--;

            // The aim turns at up to 20 degrees a second, and holds while the power meter runs.
            if (!powerRunning)
            {
                // Example: at 60 frames a second, degrees is 20 × 0.0167 ≈ 0.33, so a stick held
                // fully right turns sideways by a third of a degree a frame.
                float degrees = 20 * (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Sideways stays within ±30 degrees and elevation within 25 to 65.
                sideways = MathHelper.Clamp(sideways + aim.X * degrees, -30, 30);
                elevation = MathHelper.Clamp(elevation + aim.Y * degrees, 25, 65);
            }

            // Evaluated only for the current player's index, so pressing A on another pad does not
            // throw.
            if (throwAction.Evaluate(input, player.playerNbr, out playerIndex))
            {
                // The first press starts the meter from its low end. The second press throws at
                // whatever power the meter shows at that moment.
                if (powerRunning)
                {
                    Throw(sideways, elevation, powerMeter.power, gameTime);
                }
                else
                {
                    powerMeter.ResetPower();
                    powerRunning = true;
                }
            }
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            // Depth, blend and rasterizer states are set each frame because the SpriteBatch pass
            // at the end of the previous frame changes them.
            GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1, 0);
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

            // The camera stands behind the thrower and looks down the table along the aim.
            BeerPongTeam thrower = beerPongTeams[currentTeam];
            // Mirrors the sideways angle in the same way as Throw, so the camera turns with the
            // ball at both ends of the table.
            float angle = MathHelper.ToRadians(thrower.teamNumber == 1 ? sideways : -sideways);
            // Team 1 throws toward negative Z and team 2 toward positive Z.
            float towardTarget = thrower.teamNumber == 1 ? -1 : 1;
            // Example: team 1 with sideways 30 gives forward (0.5, 0, -0.87); with sideways 0 it
            // gives (0, 0, -1).
            Vector3 forward = new Vector3((float)Math.Sin(angle), 0, towardTarget * (float)Math.Cos(angle));
            Vector3 start = Trajectory.GetBallInitPos(thrower.teamNumber);
            // The camera stands 0.8 behind and 0.1 above the ball's start and looks at a point 2
            // ahead of it and 0.6 below it.
            Vector3 cameraPosition = start - 0.8f * forward + 0.1f * Vector3.Up;
            Vector3 lookAt = start + 2f * forward - 0.6f * Vector3.Up;
            Matrix view = Matrix.CreateLookAt(cameraPosition, lookAt, Vector3.Up);
            // The view direction goes to the kitchen draws together with the view and projection
            // matrices.
            Vector3 viewVector = lookAt - cameraPosition;

            kitchen.Draw(view, projection, viewVector);
            kitchen.DrawCups(beerPongTeams, view, projection, viewVector);
            kitchen.DrawBall(trajectory.ballPos, view, projection, viewVector);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = GraphicsDevice.Viewport;
            // UI sizes scale from a layout 1280 pixels wide; a 640-wide viewport gives 0.5.
            float scale = viewport.Width / 1280f;

            spriteBatch.Begin();

            // Overview gets the ball position, the target team and the thrower.
            overview.Draw(spriteBatch, trajectory.ballPos, beerPongTeams[otherTeam], thrower);
            powerMeter.Draw(spriteBatch);

            string text = thrower.GetCurrentPlayer().playerName + " - " + thrower.teamName;
            // Low in the middle, where ReplayScreen shows the thrower too, clear of the titles
            // of the screens drawn over the match.
            Vector2 position = new Vector2(viewport.Width / 2, 0.92f * viewport.Height);
            // Half the measured size is used as the origin, so the text is centred on position.
            Vector2 origin = playerNameFont.MeasureString(text) / 2;
            // The green name is drawn after this call with the same text, position, origin and
            // scale, so it lands on top of what this call draws.
            DrawString(2, spriteBatch, playerNameFont, text, position, origin, scale);
            spriteBatch.DrawString(playerNameFont, text, position, new Color(102, 204, 50), 0, origin, scale, 0, 0);

            spriteBatch.End();

            // Darkened through the fades, and half way while covered, as ReplayScreen is.
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // Example: fully on (TransitionAlpha 1) and fully covered (pauseAlpha 1) gives
                // Lerp(0, 1, 0.5) = 0.5. Halfway through a fade-in with no pause, TransitionAlpha
                // 0.5 also gives 0.5.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);
                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }

        #endregion
    }

    /// <summary>
    /// One side of the match: its rack of cup positions, the throw totals that Trajectory adds to,
    /// and a pointer into its player list that turns in order.
    /// </summary>
    class BeerPongTeam
    {
        public List<Vector3> cups;
        public string teamName;
        public int teamNumber;
        public TimeSpan totalTime;
        public int nbrOfThrows;
        public int score;
        private List<BeerPongPlayer> players;
        private int playerPnt;

        /// <summary>
        /// The rack starts as ten zero vectors; BeerPong.ResetTeams lays them on the table through
        /// Trajectory.PosCups.
        /// </summary>
        public BeerPongTeam(int teamNbr, List<BeerPongPlayer> players)
        {
            this.teamName = "Team " + teamNbr;
            this.teamNumber = teamNbr;
            this.cups = new List<Vector3>();
            CreateCups();
            ResetData();
            this.playerPnt = 0;
            this.players = players;
        }

        /// <summary>
        /// Trajectory calls this once per throw with the flight time, one throw, and a score of 1
        /// for a hit or 0 otherwise.
        /// </summary>
        public void AddThrowData(TimeSpan addedTime, int addedThrows, int addedScore)
        {
            totalTime += addedTime;
            nbrOfThrows += addedThrows;
            score += addedScore;
        }

        /// <summary>
        /// Appends ten cups at the origin without clearing the list, so callers empty it first, as
        /// ResetCups does.
        /// </summary>
        public void CreateCups()
        {
            for (int i = 0; i < 10; i++)
            {
                cups.Add(Vector3.Zero);
            }
        }

        public void ResetData()
        {
            totalTime = TimeSpan.Zero;
            nbrOfThrows = 0;
            score = 0;
            // ResetData also sends the rotation back to the first player.
            playerPnt = 0;
        }

        public void ResetCups()
        {
            cups.RemoveRange(0, cups.Count);
            CreateCups();
        }

        public void SetNextPlayer()
        {
            // Wraps to the first player after the last one. The list must hold at least one
            // player, because a count of 0 makes the modulo divide by zero.
            playerPnt = (playerPnt + 1) % players.Count;
        }
        
        public BeerPongPlayer GetCurrentPlayer()
        {
            return players[playerPnt];
        }

        /// <summary>
        /// Builds a label such as "Player 1,3" from the players' pad numbers, in order. As soon as
        /// a CPU player is met, the whole label becomes "CPU", so a team with a CPU anywhere reads
        /// "CPU". An empty list gives "Player ".
        /// </summary>
        public string GetPlayerStrings()
        {
            string label = "Player ";
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].playerType == BeerPongPlayerType.CPU)
                {
                    label = "CPU";
                    break;
                }
                string number = "";
                if (players[i].playerNbr == PlayerIndex.One)
                {
                    number = "1";
                }
                else if (players[i].playerNbr == PlayerIndex.Two)
                {
                    number = "2";
                }
                else if (players[i].playerNbr == PlayerIndex.Three)
                {
                    number = "3";
                }
                else
                {
                    // Any index other than One to Three is shown as 4.
                    number = "4";
                }
                if (i == 0)
                {
                    label += number;
                }
                else
                {
                    label = label + "," + number;
                }
            }
            return label;
        }
    }

    /// <summary>
    /// Swings power up and down between about 0.1 and 1 until the second throw press, and draws it
    /// as a vertical bar that fills from the bottom.
    /// </summary>
    class PowerMeter
    {
        public float power;

        private Texture2D beerpongMeter;
        private Texture2D beerpongMeterFrame;
        /// <summary>
        /// Screen rectangle of the full bar, fixed from the viewport size at construction.
        /// </summary>
        private Rectangle powerMeter;
        private bool powerDirPositive;
        /// <summary>
        /// Milliseconds per unit of power, so climbing from 0.1 to 1.0 takes 720 ms.
        /// </summary>
        private static double powerDuration = 800.0;

        public PowerMeter(ContentManager content, ScreenManager screenManager)
        {
            beerpongMeter = content.Load<Texture2D>("Beerpong/BeerpongPower");
            beerpongMeterFrame = content.Load<Texture2D>("Beerpong/BeerpongPowerFrame");

            Viewport viewport = screenManager.GraphicsDevice.Viewport;

            powerMeter = new Rectangle((int)(0.89f * viewport.Width),
                                       (int)(0.07f * viewport.Height),
                                       (int)(0.04f * viewport.Width),
                                       (int)(0.75f * viewport.Height));

            ResetPower();
        }

        public void ResetPower()
        {
            // Power starts at the low end and rises.
            power = 0.1f;
            powerDirPositive = true;
        }

        public void UpdatePower(GameTime gameTime)
        {
            double elapsed = gameTime.ElapsedGameTime.TotalMilliseconds;
            // Example: at 60 frames a second a frame lasts about 16.7 ms, so power moves by about
            // 0.021 per frame.
            double step = elapsed / PowerMeter.powerDuration;
            if (powerDirPositive)
            {
                power += (float)step;
            }
            else
            {
                power -= (float)step;
            }

            // The direction flips only after a bound is crossed, so power can sit slightly above 1
            // or below 0.1 for a frame; Draw clamps the bar to its rectangle.
            if (power >= 1.0f || power < 0.1)
            {
                powerDirPositive = !powerDirPositive;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Takes the bottom power fraction of the texture; power 0.25 takes its bottom quarter.
            Rectangle source = new Rectangle(
                0,
                (int)((1.0f - power) * beerpongMeter.Height),
                beerpongMeter.Width,
                (int)(power * beerpongMeter.Height));

            // The destination starts (1 − power) of the bar height lower, so the bar grows upward
            // from the bottom of the rectangle.
            Rectangle destination = new Rectangle(
                powerMeter.X,
                (int)(powerMeter.Y + MathHelper.Max(0.0f, (1.0f - power) * powerMeter.Height)),
                powerMeter.Width,
                (int)(MathHelper.Min(power, 1.0f) * powerMeter.Height));
            spriteBatch.Draw(beerpongMeter, destination, source, Color.White);

            // The frame is one pixel larger on each side than the full bar.
            Rectangle frame = new Rectangle(powerMeter.X - 1, powerMeter.Y - 1, destination.Width + 2,
                                           powerMeter.Height + 2);
            spriteBatch.Draw(beerpongMeterFrame, frame, Color.White);
        }
    }
}
