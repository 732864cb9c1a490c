/*
 * Loads three overview textures and sizes a panel from the viewport once in the constructor; each
 * Draw then maps world positions of cups and ball to screen points in that panel through
 * CalculateOverviewScreenCoord. Both Draw overloads draw the background first, then the cups, then
 * the ball, with sprites scaled by viewport width relative to 1280 pixels.
 */
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace ZenvoDor
{
    /// <summary>
    /// Class for visualizing the 2D-Overview of a Team
    /// </summary>
    class Overview
    {
        #region private Attributes
        private Texture2D beerpongOverview;
        private Texture2D beerpongOverviewCup;
        private Texture2D beerpongOverviewBall;
        private Rectangle overviewRectangle;
        /// <summary>
        /// Width-based sprite scale shared by every cup sprite and used as the base for the ball's
        /// scale.
        /// </summary>
        private float scale;

        #endregion

        public Overview(ContentManager content, ScreenManager screenManager)
        {
            // Load 2D-GUI textures for beerpong
            beerpongOverview = content.Load<Texture2D>("Beerpong/BeerpongOverview");
            beerpongOverviewCup = content.Load<Texture2D>("Beerpong/BeerpongOverviewCup");
            beerpongOverviewBall = content.Load<Texture2D>("Beerpong/BeerpongOverviewBall");

            // Calculate position and size of the overview gui for current viewport
            Viewport viewPort = screenManager.GraphicsDevice.Viewport;

            // The panel is placed as fractions of the viewport and truncated to whole pixels; at
            // 1280x720 it becomes X 57, Y 50, width 154, height 619.
            overviewRectangle = new Rectangle((int)(0.045f * viewPort.Width),
                                                (int)(0.07f * viewPort.Height),
                                                (int)(0.121f * viewPort.Width),
                                                (int)(0.86f * viewPort.Height));

            // Float division keeps fractional scales, so a 1920-wide viewport gives 1.5; the
            // viewport height does not affect it.
            scale = viewPort.Width / 1280.0f;
        }

        /// <summary>
        /// Both teams' cups use the same texture and White tint, so the panel shows no difference
        /// between the two sets.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector3 ballPos, BeerPongTeam otherTeam, BeerPongTeam currentTeam)
        {
            spriteBatch.Draw(beerpongOverview, overviewRectangle, Color.White);

            // Draw the other cups
            for (int i = 0; i < otherTeam.cups.Count; i++)
            {
                Vector2 screenCoords = CalculateOverviewScreenCoord(otherTeam.cups[i]);

                // With the origin at the texture centre, screenCoords is the sprite's centre;
                // Width / 2 is integer division, so an odd width rounds the origin down.
                spriteBatch.Draw(beerpongOverviewCup, screenCoords, null, Color.White, 0, new Vector2(beerpongOverviewCup.Width / 2, beerpongOverviewCup.Height / 2), scale, SpriteEffects.None, 0);
            }

            // Draw current player cups
            for (int i = 0; i < currentTeam.cups.Count; i++)
            {
                Vector2 screenCoords = CalculateOverviewScreenCoord(currentTeam.cups[i]);

                spriteBatch.Draw(beerpongOverviewCup, screenCoords, null, Color.White, 0, new Vector2(beerpongOverviewCup.Width / 2, beerpongOverviewCup.Height / 2), scale, SpriteEffects.None, 0);
            }

            // Draw ball (bigger or smaller depending on distance to table)
            Vector2 ballScreen = CalculateOverviewScreenCoord(ballPos);
            // A ball 1 unit above tableHeight draws 0.1% larger, and below the table it draws
            // smaller.
            float ballScale = scale * ( 1 + 0.001f * ((ballPos.Y - Trajectory.tableHeight)));
            spriteBatch.Draw(beerpongOverviewBall, ballScreen, null, Color.White, 0, new Vector2(beerpongOverviewBall.Width / 2, beerpongOverviewBall.Height / 2), ballScale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Variant for a single list of cups, with the same ball drawing as the team overload.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector3 ballPos, List<Vector3> cups)
        {
            spriteBatch.Draw(beerpongOverview, overviewRectangle, Color.White);

            // Draw the cups
            for (int i = 0; i < cups.Count; i++)
            {
                Vector2 screenCoords = CalculateOverviewScreenCoord(cups[i]);

                spriteBatch.Draw(beerpongOverviewCup, screenCoords, null, Color.White, 0, new Vector2(beerpongOverviewCup.Width / 2, beerpongOverviewCup.Height / 2), scale, SpriteEffects.None, 0);
            }

            // Draw ball (bigger or smaller depending on distance to table)
            Vector2 ballScreen = CalculateOverviewScreenCoord(ballPos);
            float ballScale = scale * (1 + 0.001f * ((ballPos.Y - Trajectory.tableHeight)));
            spriteBatch.Draw(beerpongOverviewBall, ballScreen, null, Color.White, 0, new Vector2(beerpongOverviewBall.Width / 2, beerpongOverviewBall.Height / 2), ballScale, SpriteEffects.None, 0);

        }

        /// <summary>
        /// X = 0 maps to the panel's horizontal centre, with Width / tableWidth pixels per world
        /// unit; Z = 0 maps to the panel's bottom edge, and larger Z moves further down the screen.
        /// The math runs in double and is cast back to float.
        /// </summary>
        public Vector2 CalculateOverviewScreenCoord(Vector3 cupPos)
        {
            // Edge Refs
            // Left    O=0.045*W   0.00
            // XCenter O=0.09*W    0.305
            // Right   O=0.167*W   0.61
            // Bottom  O=0.93*H    0.00m
            // Top     O=0.07*H    2.43m

            double ballScreenX = overviewRectangle.X + (overviewRectangle.Width / 2) + (double)cupPos.X * ((double)overviewRectangle.Width / Trajectory.tableWidth);
            double ballScreenY = overviewRectangle.Y + overviewRectangle.Height + (double)cupPos.Z * ((double)overviewRectangle.Height / Trajectory.tableDepth);

            Vector2 overviewPos = new Vector2((float)ballScreenX, (float)ballScreenY);

            return overviewPos;
        }
    }
}
