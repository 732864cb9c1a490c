/*
 * Plays back a recorded shot as a list of ball positions indexed by the time field, with bounce
 * sound events keyed to the same index. Update moves the index forward in step with elapsed
 * milliseconds, stops at the last sample and reports any bounce reached on the way. The camera
 * orbits the current ball position at a fixed radius, using a yaw and a pitch that HandleInput
 * adjusts. Cup positions from every team are copied once at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace ZenvoDor
{
    class ReplayData
    {

        /// <summary>
        /// Pitch limits in degrees, applied at the end of HandleInput. The upper limit also caps
        /// the pitch in getCamPos when the ball is high.
        /// </summary>
        const float sigmaY_max = 45.0f;
        const float sigmaY_min = 18.0f;

        /// <summary>
        /// Samples advanced per millisecond of frame time; a 16.7 ms frame gives 1.67, which rounds
        /// to 2 samples.
        /// </summary>
        const double replayFraction = 0.1;
        public List<Vector3> cupsPos;
        public List<Vector3> shot;
        public List<ReplaySound> sound;
        public int time;
        private float radius = 1.1f;
        private float sigmaY = 20.0f;
        private float sigmaX=0.0f;
        public bool play;
        public TimeSpan gameTime = TimeSpan.Zero;
        public TimeSpan timeSpan = TimeSpan.FromMilliseconds(600);
        public string playerNameStr;
        public bool R;

        /// <summary>
        /// The shot and sound lists are held by reference, not copied. Cups from all teams are
        /// flattened into one list in team order. Team 1 starts the camera yaw at 180 degrees; any
        /// other value starts it at 0.
        /// </summary>
        public ReplayData(List<BeerPongTeam> bpongTeams, List<Vector3> lastShot, List<ReplaySound> lastSound, int team) 
        {
            cupsPos = new List<Vector3>();
            shot = lastShot;
            sound = lastSound;
            time = 0;
            play = true;
            playerNameStr = "NULL";
            if (team == 1)
            {
                sigmaX = 180.0f;
            }
            else
            {
                sigmaX = 0.0f;
            }

            int i;
            foreach (BeerPongTeam Team in bpongTeams)
            {
                for (i = 0; i < Team.cups.Count; i++)
                {
                    cupsPos.Add(Team.cups[i]);
                }
            }
        }

        /// <summary>
        /// At the last sample this restarts from the beginning and plays; anywhere else it only
        /// flips between play and pause.
        /// </summary>
        public void togglePlayPause()
        {
            if (time == shot.Count-1)
            {
                play = true;
                time = 0;
            }
            else
            {
                play = !play;
            }
        }

        public bool isReplayPlaying()
        {
            return play;
        }

        /// <summary>
        /// Each frame moves forward frac samples one at a time and checks every sound at each step.
        /// A later match overwrites velocity, so when table and cup bounces fall on the same step
        /// the cup's velocity wins.
        /// </summary>
        public void Update(GameTime gameTime, out bool collisionTable, out bool collisionCup, out float velocity)
        {
            collisionTable = false;
            collisionCup = false;
            velocity = 0;

            double time_interval = gameTime.ElapsedGameTime.TotalMilliseconds;
            double x = replayFraction * time_interval;
            // Rounds to the nearest whole sample. A 33.3 ms frame advances 3 samples, while a 4 ms
            // frame gives 0.4 and advances none.
            int frac = (int)(x + 0.5);

            if (play)
            {
                for (int i = 0; i < frac; i++)
                {
                    time += 1;
                    // Clamping holds time on the last sample, so extra steps near the end stay in
                    // range for shot[time].
                    time = MathHelper.Clamp(time, 0, shot.Count - 1);
                    foreach (ReplaySound s in sound)
                    {
                        if (s.time == time)
                        {
                            if (s.tableBounce)
                            {
                                collisionTable = true;
                                velocity = s.velocity;
                            }
                            if (s.cupBounce)
                            {
                                collisionCup = true;
                                velocity = s.velocity;
                            }
                        }
                    }
                }
                // Stopping here means the next togglePlayPause call restarts the replay from the
                // start.
                if (time >= shot.Count - 1)
                {
                    play = false;
                }
            }
            
        }

        public Vector3 getBallPos()
        {
            return shot[time];
        }

        public Matrix getBallWorld()
        {
            return Matrix.CreateTranslation(shot[time]);
        }

        /// <summary>
        /// Returns a blink flag. While paused it is held true; while playing it flips each time
        /// more than 600 ms of total game time has passed since the last flip, which is stored in
        /// the gameTime field.
        /// </summary>
        public bool drawR(GameTime gTime)
        {
            if (!play)
            {
                 R = true;
                return R;
            }

            if (gTime.TotalGameTime - gameTime > timeSpan)
            {
                R = !R;
                gameTime = gTime.TotalGameTime;
            }
            return R;
        }


        /// <summary>
        /// Pitch is sigmaY, lowered once the ball rises above 1.55. The cap falls linearly from 45
        /// at that height to -25 at 2.361154; at a height of about 1.956 the cap is 10. Yaw sigmaX
        /// sets the horizontal offset of the camera from the ball.
        /// </summary>
        private Vector3 getCamPos()
        {

            float y = sigmaY;
            float height = shot[time].Y;
            float maxHeight = 2.361154f;
            float ver = 1.55f;
            if (height > ver)
            {
                y = Math.Min(y, -(height - ver) / (maxHeight - ver) * 70 + sigmaY_max);
            }
            Vector3 camPos = shot[time] + new Vector3((float)(-radius * Math.Sin(MathHelper.ToRadians(sigmaX))),
                                                        (float)(radius * Math.Sin(MathHelper.ToRadians(y))),
                                                        (float)(radius * Math.Cos(MathHelper.ToRadians(sigmaX))));
            return camPos;
        }

        /// <summary>
        /// Points from the camera to the ball, using the same camera position as getView.
        /// </summary>
        public Vector3 viewVector()
        {
            return shot[time] - getCamPos();
        }

        public Matrix getView()
        {
            Vector3 camLookAt = shot[time];
            Vector3 camPos = getCamPos();

            Matrix View = Matrix.CreateLookAt(camPos, camLookAt, Vector3.UnitY);

            return View;
        }

        public String GetPlayerText()
        {
            return playerNameStr;
        }

        public void SetPlayerText(String playerText)
        {
            playerNameStr = playerText;
        }

        /// <summary>
        /// Each key held adds a fixed step per call: 4 degrees of yaw or 3 of pitch. The stick's
        /// length is capped at 1 and doubled, so it adds at most 2 degrees per call. Its Y is
        /// negated and then subtracted, so pushing up raises the pitch. Only the pitch is clamped,
        /// after both inputs are applied; the yaw grows without a bound.
        /// </summary>
        public void HandleInput(KeyboardState keyboardState, GamePadState gamePadState)
        {
            if (keyboardState.IsKeyDown(Keys.Left))
            {
                sigmaX += 4f;
            }
            if (keyboardState.IsKeyDown(Keys.Right))
            {
                sigmaX -= 4f;
            }
            if (keyboardState.IsKeyDown(Keys.Up))
            {
                sigmaY += 3f;
            }
            if (keyboardState.IsKeyDown(Keys.Down))
            {
                sigmaY -= 3f;
            }

            Vector2 inputVector = Vector2.Zero;
            inputVector += new Vector2(gamePadState.ThumbSticks.Left.X, -gamePadState.ThumbSticks.Left.Y);

            if (inputVector.Length() > 1)
                inputVector.Normalize();

            inputVector *= 2f;
            sigmaX += inputVector.X;
            sigmaY -= inputVector.Y;
            sigmaY = MathHelper.Clamp(sigmaY, sigmaY_min, sigmaY_max);
        }
    }
}
