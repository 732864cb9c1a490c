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
    /// One side's cups, running totals and player rotation. Cups start as ten zero vectors;
    /// Trajectory.PosCups sets their real positions.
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
        /// The players list must not be empty: SetNextPlayer takes a modulo by its count and
        /// GetCurrentPlayer indexes into it.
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
        /// Trajectory calls this once per finished throw, with addedThrows 1 and addedScore 1 on a
        /// hit or 0 otherwise.
        /// </summary>
        public void AddThrowData(TimeSpan addedTime, int addedThrows, int addedScore)
        {
            totalTime += addedTime;
            nbrOfThrows += addedThrows;
            score += addedScore;
        }

        /// <summary>
        /// Appends, so calling it without clearing first grows the list past ten. ResetCups clears
        /// first.
        /// </summary>
        public void CreateCups()
        {
            for (int i = 0; i < 10; i++)
            {
                cups.Add(Vector3.Zero);
            }
        }

        /// <summary>
        /// Clears the totals and returns to the first player. Cups are left as they are.
        /// </summary>
        public void ResetData()
        {
            totalTime = TimeSpan.Zero;
            nbrOfThrows = 0;
            score = 0;
            playerPnt = 0;
        }

        public void ResetCups()
        {
            cups.RemoveRange(0, cups.Count);
            CreateCups();
        }

        public void SetNextPlayer()
        {
            // Wraps around: with three players the pointer goes 0, 1, 2, 0.
            playerPnt = (playerPnt + 1) % players.Count;
        }
        
        public BeerPongPlayer GetCurrentPlayer()
        {
            return players[playerPnt];
        }

        /// <summary>
        /// Builds a label such as "Player 1,3". If any player is the CPU, the whole label becomes
        /// "CPU", whatever came before it. Any index other than One to Three is shown as "4".
        /// </summary>
        public string GetPlayerStrings()
        {
            string temp = "Player ";
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].playerType == BeerPongPlayerType.CPU)
                {
                    temp = "CPU";
                    break;
                }
                string tmp = "";
                if (players[i].playerNbr == PlayerIndex.One)
                {
                    tmp = "1";
                }
                else if (players[i].playerNbr == PlayerIndex.Two)
                {
                    tmp = "2";
                }
                else if (players[i].playerNbr == PlayerIndex.Three)
                {
                    tmp = "3";
                }
                else
                {
                    tmp = "4";
                }
                if (i == 0)
                {
                    temp += tmp;
                }
                else
                {
                    temp = temp + "," + tmp;
                }
            }
            return temp;
        }
    }

    /// <summary>
    /// Throw power bounces between about 0.1 and 1.0. A one-way sweep takes about 720 ms.
    /// </summary>
    class PowerMeter
    {
        public float power;

        private Texture2D beerpongMeter;
        private Texture2D beerpongMeterFrame;
        private Rectangle powerMeter;
        private bool powerDirPositive;
        /// <summary>
        /// Milliseconds for power to change by 1.0, so the sweep from 0.1 to 1.0 takes 0.9 * 800 =
        /// 720 ms.
        /// </summary>
        private static double powerDuration = 800.0;

        public PowerMeter(ContentManager content, ScreenManager screenManager)
        {
            beerpongMeter = content.Load<Texture2D>("Beerpong/BeerpongPower");
            beerpongMeterFrame = content.Load<Texture2D>("Beerpong/BeerpongPowerFrame");

            Viewport viewport = screenManager.GraphicsDevice.Viewport;

            // Placed as fractions of the viewport. At 1280x720 this gives x 1139, y 50, width 51
            // and height 540.
            powerMeter = new Rectangle((int)(0.89f * viewport.Width),
                                       (int)(0.07f * viewport.Height),
                                       (int)(0.04f * viewport.Width),
                                       (int)(0.75f * viewport.Height));

            ResetPower();
        }

        public void ResetPower()
        {
            power = 0.1f;
            powerDirPositive = true;
        }

        /// <summary>
        /// Each frame moves power by elapsed/800. A 16.7 ms frame moves it about 0.021.
        /// </summary>
        public void UpdatePower(GameTime gameTime)
        {
            double temp = gameTime.ElapsedGameTime.TotalMilliseconds;
            double div = temp / PowerMeter.powerDuration;
            if (powerDirPositive)
            {
                power += (float)div;
            }
            else
            {
                power -= (float)div;
            }

            // The direction flips only after the step that crossed the limit, so power can sit
            // slightly above 1.0 or below 0.1 for a frame. Draw clamps for this.
            if (power >= 1.0f || power < 0.1)
            {
                powerDirPositive = !powerDirPositive;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The source is the bottom "power" share of the texture, so the bar fills upward. With
            // power 0.25 and a 400 px texture, the source starts at y 300 with height 100.
            Rectangle tmp = new Rectangle(
                0,
                (int)(((float)1.0 - power) * beerpongMeter.Height),
                beerpongMeter.Width,
                (int)(power * beerpongMeter.Height));

            // Clamped so an overshoot above 1.0 never draws above the top of the frame.
            Rectangle tmp2 = new Rectangle(
                powerMeter.X,
                (int)(powerMeter.Y + MathHelper.Max((float)0.0, ((float)1.0 - power) * powerMeter.Height)),
                powerMeter.Width,
                (int)(MathHelper.Min(power, 1.0f) * powerMeter.Height));
            spriteBatch.Draw(beerpongMeter, tmp2, tmp, Color.White);

            // The frame is one pixel larger than the meter on every side.
            Rectangle tmp3 = new Rectangle(powerMeter.X - 1, powerMeter.Y - 1, tmp2.Width + 2,
                                           powerMeter.Height + 2);
            spriteBatch.Draw(beerpongMeterFrame, tmp3, Color.White);
        }
    }
}
