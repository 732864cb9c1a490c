/*
 * Simulates one throw in fixed steps and lays out the cup racks. NewThrow turns the aim angles and
 * power into a starting velocity. Update is called each frame by BeerPong with the target team; it
 * advances the ball in steps that each count one simulated millisecond, applies gravity, hands
 * collisions to CollisionDetection, and records every position and bounce for the replay. When the
 * ball leaves the table, slows to rest, lands in a target cup or lands in an own cup, Update stops
 * the parent's ball, adds the throw to the thrower's totals and opens the next screen.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace ZenvoDor
{
    /// <summary>
    /// One bounce sound in a replay: time is the count of replayShot positions when it happened,
    /// velocity is the speed after the bounce, and Update sets exactly one of the two flags.
    /// </summary>
    public struct ReplaySound
    {
        public int time;
        public float velocity;
        public bool tableBounce;
        public bool cupBounce;

        public ReplaySound(int timeNbr, bool table, bool cup, float ballVelocity)
        {
            this.time = timeNbr;
            this.velocity = ballVelocity;
            this.tableBounce = table;
            this.cupBounce = cup;
        }
    }

    class Trajectory
    {
        /// <summary>
        /// Table sizes, with x across the table centred on 0 and z along it from 0 to -tableDepth,
        /// as the out-of-bounds test uses them.
        /// </summary>
        public const float tableWidth = 0.61f;
        public const float tableDepth = 2.43f;
        public const float heightZero = 0.7f;
        public const float tableHeight = 0.8f;

        /// <summary>
        /// Speed and gravity are per step: 4.5e-3 per millisecond is 4.5 per second, and 9.82e-6
        /// per millisecond squared is 9.82 per second squared.
        /// </summary>
        public const float maxSpeed = 4.5e-3f;
        public const float gravitation = 9.82e-6f;
        public const float cupDiameter = (float)95e-3;
        public const float ballDiameter = (float)40e-3;
        
        /// <summary>
        /// Flight time of the current throw in simulated milliseconds, passed to AddThrowData.
        /// </summary>
        public TimeSpan totalThrowTime;
        public Vector3 velocity;
        public Vector3 ballPos;
        /// <summary>
        /// Table bounces so far in this throw; ResetTrajectory sets it back to zero.
        /// </summary>
        public float tableBounces;
        private CollisionDetection collisionDetection;
        private Model simpleBeerCup;
        private Model ball;
        public BeerPong parent;

        /// <summary>
        /// Ball positions, one at the start and one per step, with the bounces recorded against
        /// them; NewThrow replaces both lists.
        /// </summary>
        public List<Vector3> replayShot;
        public List<ReplaySound> replaySound;

        public Trajectory(ContentManager content, BeerPong beerpongParent)
        {
            parent = beerpongParent;
            ball = content.Load<Model>("Beerpong/3Dstuff/Ball");
            simpleBeerCup = content.Load<Model>("Beerpong/3Dstuff/BeercupSimple");
            collisionDetection = new CollisionDetection(ball, simpleBeerCup);
        }

        public void NewThrow(BeerPongTeam team, float deltaX, float deltaY, float power, GameTime gameTimeInit)
        {
            replayShot = new List<Vector3>();
            replaySound = new List<ReplaySound>();

            // ResetTrajectory puts ballPos at the thrower's start before that position is recorded
            // as the first replay point.
            ResetTrajectory(team);
            replayShot.Add(ballPos);
            deltaX = MathHelper.ToRadians(deltaX);
            deltaY = MathHelper.ToRadians(deltaY);
            // Example: power 1, sideways 0 and elevation 45 give (0, 0.00318, 0.00318) before the
            // sign of Z is set.
            velocity = Trajectory.maxSpeed * power *
                       new Vector3((float)(Math.Sin(deltaX)),
                                   (float)(Math.Sin(deltaY)),
                                   (float)(Math.Cos(deltaY)));

            // Reverse direction z-axis velocity if second team is shooting
            if (team.teamNumber == 1)
            {
                // Team 1's ball starts near z = 0 and must fly toward negative Z; team 2's ball
                // starts near z = -2.23 and keeps a positive Z.
                velocity.Z = -velocity.Z;
            }
        }

        public void Update(TimeSpan time, BeerPongTeam team)
        {
            // Each step takes 2.5 ms of frame time, so a 16.7 ms frame gives 6 steps. A frame
            // shorter than 2.5 ms gives none, so the ball holds still that frame; any leftover
            // fraction is dropped.
            int steps = (int)((float)time.TotalMilliseconds / 2.5f);
            for (int q = 0; q < steps; q++)
            {
                //count up throw time
                this.totalThrowTime += TimeSpan.FromMilliseconds(1);
                //add gravity before collision
                this.velocity.Y -= Trajectory.gravitation;
               
                Vector3 cupCenterVector;
                bool helpGravitation;
                if (parent.beerPongTeams[parent.currentTeam].GetCurrentPlayer().playerType == BeerPongPlayerType.CPU)
                {
                    cupCenterVector = Vector3.Zero;
                    helpGravitation = CheckHelpGravitation(ballPos, team, out cupCenterVector);
                    if (helpGravitation)
                    {
                        velocity += (5.0f / (1 + tableBounces)) * gravitation * cupCenterVector * 0;
                    }
                }
                //check if out of bounds
                if (ballPos.X < -1*tableWidth/2 || ballPos.X > tableWidth / 2 ||  ballPos.Z > 0 || ballPos.Z < -tableDepth)
                {
                    // The ball is off the table when |x| exceeds 0.305 or z leaves the range 0 to
                    // -2.43, tested before this step's move. Every ending path stops the ball,
                    // adds one throw to the thrower, opens a screen and returns, so the frame's
                    // remaining steps are skipped.
                    parent.StopBall();
                    this.parent.beerPongTeams[parent.currentTeam].AddThrowData(totalThrowTime, 1, 0);
                    this.parent.ScreenManager.AddScreen(new BeerPongScreen(-1, this, team), null);//Out of bounds
                    return;
                }
                    //check if stopped
                else if (velocity.Length() < Trajectory.maxSpeed/20f)
                {
                    // Below maxSpeed/20 = 2.25e-4 per step, the ball counts as at rest and the
                    // throw is a miss.
                    parent.StopBall();
                    this.parent.beerPongTeams[parent.currentTeam].AddThrowData(totalThrowTime, 1, 0);
                    this.parent.ScreenManager.AddScreen(new BeerPongScreen(-1, this, team), null);//Time ran out, no more speed goes to new screen
                    return;
                }
                //check collision
                else
                {
                    Vector3 newVelocity;
                    Vector3 stepDelta;
                    bool tableBounce;
                    bool cupBounce;

                    // Both racks go to the collision step, so the ball can bounce off either
                    // team's cups.
                    collisionDetection.Step(ballPos, velocity,
                        parent.beerPongTeams[parent.currentTeam].cups,
                        parent.beerPongTeams[parent.otherTeam].cups,
                        out newVelocity, out stepDelta,
                        out tableBounce, out cupBounce);

                    ballPos += stepDelta;
                    replayShot.Add(ballPos);
                    velocity = newVelocity;
                    // The sound index is replayShot.Count after this step's position is added, so
                    // it marks the position where the bounce happened.
                    if (tableBounce)
                    {
                        replaySound.Add(new ReplaySound(
                            replayShot.Count, true, false, velocity.Length()));

                        //Sound and more
                        parent.ScreenManager.PlayTableBounceSound(velocity.Length());
                        this.tableBounces = tableBounces + 1;
                    }
                    if (cupBounce)
                    {
                        replaySound.Add(new ReplaySound(
                            replayShot.Count, false, true, velocity.Length()));

                        parent.ScreenManager.PlayCupBounceSound(velocity.Length());
                    }

                    //Check if scored
                    int cupNbr=0;
                    // cupNbr goes to the result screen on a hit; every miss passes -1 instead.
                    InCup scoreCheck = collisionDetection.CheckIfScored(ballPos,
                        this.parent.beerPongTeams[parent.currentTeam].cups,
                        this.parent.beerPongTeams[parent.otherTeam].cups,
                        out cupNbr);
                    // team is the target rack here. Its count still includes the cup just hit,
                    // because NextTurn removes that cup later, so a count of 1 means the last cup
                    // fell.
                    if(scoreCheck==InCup.InTarget)
                    {
                        parent.StopBall();
                        // On a hit, the score sound plays here only for a CPU thrower.
                        if (parent.beerPongTeams[parent.currentTeam].GetCurrentPlayer().playerType == BeerPongPlayerType.CPU)
                        { 
                            parent.ScreenManager.PlayScoreSound();
                        }
                        //A win or a shot
                        if(this.parent.ScreenManager.isGameInTrialMode() && team.cups.Count<=10)
                        {
                            // In trial mode, any hit on a rack of at most ten cups opens the
                            // game-over screen.
                            this.parent.beerPongTeams[parent.currentTeam].AddThrowData(totalThrowTime, 1, 1);
                            this.parent.ScreenManager.AddScreen(new BeerPongGameOverScreen(parent), null);
                            return;
                        }
                        else if (team.cups.Count <=1)
                        {
                            // The game is won an therefore over
                            this.parent.beerPongTeams[parent.currentTeam].AddThrowData(totalThrowTime, 1, 1);
                            // Hitting the last cup opens the game-over screen instead of the
                            // result screen.
                            this.parent.ScreenManager.AddScreen(new BeerPongGameOverScreen(parent), null);
                            return;
                        }
                        else
                        {
                            // The game is not over
                            this.parent.beerPongTeams[parent.currentTeam].AddThrowData(totalThrowTime, 1, 1);
                            // Otherwise the result screen gets cupNbr, which NextTurn later
                            // removes from the target's cups.
                            this.parent.ScreenManager.AddScreen(new BeerPongScreen(cupNbr, this, team), null);//turn over, ok, one cup destroyed
                            return;
                        }
                    }
                    else if (scoreCheck == InCup.OwnShot)
                    {
                        // Landing in the thrower's own cup counts as a miss: one throw, no score,
                        // and -1 to the result screen.
                        parent.StopBall();
                        this.parent.beerPongTeams[parent.currentTeam].AddThrowData(totalThrowTime, 1, 0);
                        this.parent.ScreenManager.AddScreen(new BeerPongScreen(-1, this, team), null);
                        return;
                    }
                }//end else, not a miss

            }//End for[time] loop
        }

        /// <summary>
        /// Used both at the start of each turn and at the start of NewThrow; the velocity is left
        /// as it was.
        /// </summary>
        public void ResetTrajectory(BeerPongTeam team)
        {
            totalThrowTime = TimeSpan.Zero;
            tableBounces = 0;
            ballPos = GetBallInitPos(team.teamNumber);
        }

        /// <summary>
        /// Returns true when the ball is within (0.095 − 0.040)/2 = 0.0275 of a cup's centre in x
        /// and z. The first such cup gives a unit vector from the ball toward a point one ball
        /// diameter above that cup's base.
        /// </summary>
        public bool CheckHelpGravitation(Vector3 ballPosition, BeerPongTeam team, out Vector3 cupCenterVector)
        {
            bool returnValue = false;
            cupCenterVector = Vector3.Zero;
            Vector2 ballVector = new Vector2(ballPosition.X, ballPosition.Z);
            Vector2 cupVector;
            float checkDistance;
            foreach (Vector3 cupPosition in team.cups)
            {
                cupVector = new Vector2(cupPosition.X, cupPosition.Z);
                checkDistance = Vector2.Distance(ballVector, cupVector);
                if (checkDistance < (Trajectory.cupDiameter - Trajectory.ballDiameter) / 2.0f)
                {
                    // Cup inside
                    Vector3 cupPositionCenter = cupPosition;
                    cupPositionCenter.Y = cupPositionCenter.Y + ballDiameter;
                    cupCenterVector = cupPositionCenter - ballPosition;
                    cupCenterVector.Normalize();
                    returnValue = true;
                    break;
                }
            }
            return returnValue;
        }

        public static Vector3 GetBallInitPos(int teamNbr)
        {
            float z;
            // Both balls start 0.2 in from their own end (2.43 − 2.23 = 0.2) at height 1.5, which
            // is 0.7 above the table; any number other than 1 gets team 2's end.
            if (teamNbr == 1)
            {
                z = -0.2f;
            }
            else
            {
                z = -2.23f;
            }
            return new Vector3(0, 1.5f, z);
        }

        /// <summary>
        /// Lays a rack only when it holds exactly 10, 6 or 3 cups; any other count leaves every
        /// position unchanged, so after a hit the gaps stay until the count reaches 6 or 3.
        /// </summary>
        public void PosCups(BeerPongTeam bpongTeam)
        {
            List<Vector3> tableCups = bpongTeam.cups;
            if (tableCups.Count == 10)
            {
                //////////////////////////////
                //CUP POSITIONS BASED ON TABLE
                //////////////////////////////

                float zOne, zTwo, zThree, zFour;
                // Rows step one cup diameter further from the team's own end. Team 1's rows sit at
                // z = -0.1425, -0.2375, -0.3325 and -0.4275; team 2's are mirrored from
                // -tableDepth, so its zOne is -2.2875.
                if (bpongTeam.teamNumber == 1)
                {
                    zOne = -(float)(cupDiameter * 1.5);
                    zTwo = -(float)(cupDiameter * 2.5);
                    zThree = -(float)(cupDiameter * 3.5);
                    zFour = -(float)(cupDiameter * 4.5);
                }
                else
                {
                    zOne = (tableDepth - (float)(cupDiameter * 1.5)) * -1;
                    zTwo = (tableDepth - (float)(cupDiameter * 2.5)) * -1;
                    zThree = (tableDepth - (float)(cupDiameter * 3.5)) * -1;
                    zFour = (tableDepth - (float)(cupDiameter * 4.5)) * -1;
                }

                // Rows of 4, 3, 2 and 1 cups, each centred on x = 0 with cups one diameter apart,
                // and the single cup nearest the middle of the table.
                tableCups[0] = new Vector3((float)(-1 * cupDiameter * 1.5), tableHeight, zOne);
                tableCups[1] = new Vector3(-1 * cupDiameter / 2, tableHeight, zOne);
                tableCups[2] = new Vector3(cupDiameter / 2, tableHeight, zOne);
                tableCups[3] = new Vector3((float)(cupDiameter * 1.5), tableHeight, zOne);
                tableCups[4] = new Vector3(-1 * cupDiameter * 1, tableHeight, zTwo);
                tableCups[5] = new Vector3(0, tableHeight, zTwo);
                tableCups[6] = new Vector3(cupDiameter, tableHeight, zTwo);
                tableCups[7] = new Vector3(-1 * cupDiameter / 2, tableHeight, zThree);
                tableCups[8] = new Vector3(cupDiameter / 2, tableHeight, zThree);
                tableCups[9] = new Vector3(0, tableHeight, zFour);
            }
            else if (tableCups.Count == 6)
            {
                //////////////////////////////
                //CUP POSITIONS BASED ON TABLE
                //////////////////////////////

                float zOne, zTwo, zThree;
                if (bpongTeam.teamNumber == 1)
                {
                    zOne = -(float)(cupDiameter * 1.5);
                    zTwo = -(float)(cupDiameter * 2.5);
                    zThree = -(float)(cupDiameter * 3.5);
                }
                else
                {
                    zOne = (tableDepth - (float)(cupDiameter * 1.5)) * -1;
                    zTwo = (tableDepth - (float)(cupDiameter * 2.5)) * -1;
                    zThree = (tableDepth - (float)(cupDiameter * 3.5)) * -1;

                }
                // Rows of 3, 2 and 1 cups, laid out in the same way.
                tableCups[0] = new Vector3(-1 * cupDiameter, tableHeight, zOne);
                tableCups[1] = new Vector3(0, tableHeight, zOne);
                tableCups[2] = new Vector3(cupDiameter, tableHeight, zOne);
                tableCups[3] = new Vector3(-1 * cupDiameter / 2, tableHeight, zTwo);
                tableCups[4] = new Vector3(cupDiameter / 2, tableHeight, zTwo);
                tableCups[5] = new Vector3(0f, tableHeight, zThree);
            }
            else if (tableCups.Count == 3)
            {
                float zOne, zTwo;
                if (bpongTeam.teamNumber == 1)
                {
                    zOne = -(float)(cupDiameter * 1.5);
                    zTwo = -(float)(cupDiameter * 2.5);
                }
                else
                {
                    zOne = (tableDepth - (float)(cupDiameter * 1.5)) * -1;
                    zTwo = (tableDepth - (float)(cupDiameter * 2.5)) * -1;
                }
                // Two cups side by side at x = ±0.0475, with one cup behind them.
                tableCups[0] = new Vector3(-1 * cupDiameter / 2, tableHeight, zOne);
                tableCups[1] = new Vector3(1 * cupDiameter / 2, tableHeight, zOne);
                tableCups[2] = new Vector3(0, tableHeight, zTwo);
            }
        }
    }
}
