/*
 * Checks the match rules class by class: CollisionDetection scoring and bounce steps,
 * TriangleCollision, Trajectory throws and cup racks, BeerPongTeam turn order and labels, and the
 * PowerMeter sweep. Most tests run inside GameThread.Run, because the collision models, the
 * trajectory and the meter load content through the running game. The turn-order test builds plain
 * objects and needs no game. Positions are world coordinates, with cups standing at y 0.8 and the
 * table running toward negative z.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ZenvoDor.Tests
{
    /// <summary>
    /// The rules the match rests on: scoring, bounces, misses, racks, player rotation and the
    /// power meter.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// Loads the ball and simple cup models through the game's content and builds a new
        /// CollisionDetection from them, so each test works on its own instance.
        /// </summary>
        static CollisionDetection Collisions(GameHarness h)
        {
            return new CollisionDetection(h.Game.Content.Load<Model>("Beerpong/3Dstuff/Ball"),
                                          h.Game.Content.Load<Model>("Beerpong/3Dstuff/BeercupSimple"));
        }

        [Fact]
        public void ABallLowInsideACupScoresOnTheTargetAndNotOnTheThrowersOwn()
        {
            GameThread.Run(h =>
            {
                CollisionDetection collisions = Collisions(h);
                List<Vector3> own = new List<Vector3> { new Vector3(0, 0.8f, -0.2f) };
                // Target cup 1 stands at x 0 and cup 0 at x 0.1, both at z -2, far from the
                // thrower's own cup at z -0.2.
                List<Vector3> target = new List<Vector3> { new Vector3(0.1f, 0.8f, -2f), new Vector3(0, 0.8f, -2f) };
                int cup;

                // The ball is 0.01 off the centre of cup 1 and 0.05 above its base, but 0.09 from
                // cup 0, so it counts in cup 1 only.
                Assert.Equal(InCup.InTarget, collisions.CheckIfScored(new Vector3(0.01f, 0.85f, -2f), own, target, out cup));
                Assert.Equal(1, cup);
                // A ball in the thrower's own cup gives OwnShot, and the index counts within the
                // own list.
                Assert.Equal(InCup.OwnShot, collisions.CheckIfScored(new Vector3(0, 0.85f, -0.21f), own, target, out cup));
                Assert.Equal(0, cup);
                // Too high above the cup, or too far off its centre for the ball to fit in.
                Assert.Equal(InCup.None, collisions.CheckIfScored(new Vector3(0, 0.95f, -2f), own, target, out cup));
                // With no cup hit, the index comes back as -1.
                Assert.Equal(-1, cup);
                // At 0.03 off centre the ball misses, while 0.01 counted, so the limit lies
                // between the two.
                Assert.Equal(InCup.None, collisions.CheckIfScored(new Vector3(0.03f, 0.85f, -2f), own, target, out cup));
            });
        }

        [Fact]
        public void TheBallBouncesOffTheTableAndOffACupWall()
        {
            GameThread.Run(h =>
            {
                CollisionDetection collisions = Collisions(h);
                List<Vector3> none = new List<Vector3>();
                List<Vector3> cups = new List<Vector3> { new Vector3(0, 0.8f, -1f) };
                Vector3 velocity, delta;
                bool table, cup;

                // The ball is 0.5 away from the cup in z and moves straight down, so only the
                // table can be met.
                collisions.Step(new Vector3(0, 0.83f, -1.5f), new Vector3(0, -0.02f, 0), none, cups,
                                out velocity, out delta, out table, out cup);
                Assert.True(table);
                Assert.False(cup);
                Assert.True(velocity.Y > 0);

                // Flying sideways into the cup at rim height less a little.
                collisions.Step(new Vector3(0.075f, 0.9f, -1f), new Vector3(-0.01f, 0, 0), none, cups,
                                out velocity, out delta, out table, out cup);
                Assert.True(cup);
                Assert.False(table);
                // The sideways speed was -0.01 and comes back positive, so the wall turned it
                // around.
                Assert.True(velocity.X > 0);

                // Caught between the table and a cup's base 2 mm higher than the ball fits, the
                // ball bounces off both in one step, ends between them and heads down again.
                List<Vector3> above = new List<Vector3> { new Vector3(0.003f, 0.842f, -1f) };
                collisions.Step(new Vector3(0, 0.8219f, -1f), new Vector3(0, -0.0045f, 0), none, above,
                                out velocity, out delta, out table, out cup);
                Assert.True(table && cup);
                // The ball ends within 0.2 mm of its start, between the table and the cup base.
                Assert.InRange(0.8219f + delta.Y, 0.82f, 0.822f);
                Assert.True(velocity.Y < 0);

                // A ball at rest stays put.
                collisions.Step(new Vector3(0, 0.9f, -1f), Vector3.Zero, none, cups,
                                out velocity, out delta, out table, out cup);
                // With zero velocity Step neither moves the ball nor gives it speed.
                Assert.Equal(Vector3.Zero, velocity);
                Assert.Equal(Vector3.Zero, delta);

                // A wall's triangle is met as soon from behind as from the front.
                Vector3 a = Vector3.Zero, b = new Vector3(0.025f, 0, 0), c = new Vector3(0, 0.12f, 0);
                // The triangle and its plane lie in z = 0.
                Plane wall = new Plane(a, b, c);
                float front, back;
                Vector3 normal;
                // The first start is 0.03 in front of the plane moving -0.02, and the second is
                // 0.03 behind moving +0.02, mirror images of each other.
                TriangleCollision.GetTriangleCollision(ref a, ref b, ref c, wall, new Vector3(0.008f, 0.04f, 0.03f),
                                                       new Vector3(0, 0, -0.02f), out front, out normal);
                TriangleCollision.GetTriangleCollision(ref a, ref b, ref c, wall, new Vector3(0.008f, 0.04f, -0.03f),
                                                       new Vector3(0, 0, 0.02f), out back, out normal);
                // Both give 0.5: half of a 0.02 move from 0.03 away leaves the centre 0.02 from
                // the plane, on either side.
                Assert.Equal(0.5f, front, 3);
                Assert.Equal(0.5f, back, 3);
            });
        }

        [Fact]
        public void AThrowOutOfBoundsIsAMiss()
        {
            GameThread.Run(h =>
            {
                // Quick Game is started, and team 0 throws at team 1's cups.
                h.Press(Keys.Enter, Keys.Enter);
                h.Until(() => h.Top is BeerPong, 900);
                BeerPong match = (BeerPong)h.Top;
                Trajectory trajectory = GameHarness.Field<Trajectory>(match, "trajectory");
                BeerPongTeam thrower = match.beerPongTeams[0];
                BeerPongTeam target = match.beerPongTeams[1];

                // Straight out over the side of the table.
                trajectory.NewThrow(thrower, 90, 0, 1, null);
                // One second of update is enough for the ball to leave the table.
                trajectory.Update(TimeSpan.FromSeconds(1), target);
                Assert.Equal(-1, GameHarness.Field<int>(h.Top, "cupHit"));
                // The ball ends beyond half the table width, off the side.
                Assert.True(trajectory.ballPos.X > Trajectory.tableWidth / 2);
                // The throw is counted but the score is left as it was.
                Assert.Equal(1, thrower.nbrOfThrows);
                Assert.Equal(0, thrower.score);
            });
        }

        [Fact]
        public void RacksOfTenSixAndThreeAreLaidAtEachTeamsEndAndOtherCountsStay()
        {
            GameThread.Run(h =>
            {
                // Only PosCups is used here, so no screen manager is passed.
                Trajectory trajectory = new Trajectory(h.Game.Content, null);
                List<BeerPongPlayer> players = new List<BeerPongPlayer> { default(BeerPongPlayer) };

                foreach (int count in new[] { 10, 6, 3 })
                {
                    foreach (int teamNumber in new[] { 1, 2 })
                    {
                        BeerPongTeam team = new BeerPongTeam(teamNumber, players);
                        // Each team starts with ten cups, and the rack size is made by dropping
                        // cups from the end of the list.
                        team.cups.RemoveRange(count, 10 - count);
                        trajectory.PosCups(team);

                        // Team 1's rack is measured from z 0 and team 2's from -tableDepth.
                        float end = teamNumber == 1 ? 0 : -Trajectory.tableDepth;
                        Assert.All(team.cups, c =>
                        {
                            Assert.Equal(Trajectory.tableHeight, c.Y);
                            // The 0.01 diameter margins on each bound allow for float rounding at
                            // 1.5 and 4.5 diameters from the end and 1.5 to each side.
                            Assert.InRange(Math.Abs(c.Z - end), 1.49f * Trajectory.cupDiameter, 4.51f * Trajectory.cupDiameter);
                            Assert.InRange(c.X, -1.51f * Trajectory.cupDiameter, 1.51f * Trajectory.cupDiameter);
                        });
                        // No two cups stand closer than a cup across.
                        for (int i = 0; i < count; i++)
                            for (int j = i + 1; j < count; j++)
                                Assert.True(Vector3.Distance(team.cups[i], team.cups[j]) > 0.99f * Trajectory.cupDiameter);
                        // The point of the rack faces the middle of the table.
                        Assert.Equal(0, team.cups[count - 1].X);
                        // The last cup is the farthest from its own end, which makes it the point
                        // of the rack.
                        Assert.Equal(team.cups.Max(c => Math.Abs(c.Z - end)), Math.Abs(team.cups[count - 1].Z - end), 4);
                    }
                }

                BeerPongTeam five = new BeerPongTeam(1, players);
                // Five is not one of the rack sizes, so PosCups leaves the new cups at the zero
                // vector.
                five.cups.RemoveRange(5, 5);
                trajectory.PosCups(five);
                Assert.All(five.cups, c => Assert.Equal(Vector3.Zero, c));
            });
        }

        [Fact]
        public void PlayersTakeTurnsInOrderAndTheLabelNamesThem()
        {
            BeerPongPlayer one = new BeerPongPlayer { playerName = "Player 1", playerNbr = PlayerIndex.One };
            BeerPongPlayer three = new BeerPongPlayer { playerName = "Player 3", playerNbr = PlayerIndex.Three };
            BeerPongPlayer four = new BeerPongPlayer { playerName = "Player 4", playerNbr = PlayerIndex.Four };
            // The team skips PlayerIndex.Two, so the order comes from the list and not from
            // consecutive indices.
            BeerPongTeam team = new BeerPongTeam(1, new List<BeerPongPlayer> { one, three, four });

            List<string> order = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                order.Add(team.GetCurrentPlayer().playerName);
                team.SetNextPlayer();
            }
            // The fourth turn wraps back to the first player.
            Assert.Equal(new[] { "Player 1", "Player 3", "Player 4", "Player 1" }, order);
            // The label gives the first name in full and appends only the numbers of the others.
            Assert.Equal("Player 1,3,4", team.GetPlayerStrings());

            BeerPongPlayer cpu = new BeerPongPlayer { playerName = "CPU", playerType = BeerPongPlayerType.CPU };
            // A team with a CPU player is labelled CPU alone, even when a human is on it.
            Assert.Equal("CPU", new BeerPongTeam(2, new List<BeerPongPlayer> { one, cpu }).GetPlayerStrings());
        }

        [Fact]
        public void ThePowerMeterSweepsUpAndDownBetweenItsEnds()
        {
            GameThread.Run(h =>
            {
                PowerMeter meter = new PowerMeter(h.Game.Content, h.Screens);
                // Every update sees exactly 1/60 s elapsed, so a frame count converts straight to
                // time.
                GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60));
                List<float> powers = new List<float>();
                for (int i = 0; i < 200; i++)
                {
                    meter.UpdatePower(frame);
                    powers.Add(meter.power);
                }

                // One way takes about 720 ms, 43 frames.
                int top = powers.IndexOf(powers.Max());
                // 43 frames at 1/60 s is about 0.717 s, and 41 to 44 frames allows for the step
                // size.
                Assert.InRange(top, 41, 44);
                Assert.InRange(powers.Max(), 1f, 1.03f);
                // The power peaks between 1 and 1.03 and bottoms out between 0.07 and 0.1, rather
                // than at exactly 1 and 0.
                Assert.InRange(powers.Min(), 0.07f, 0.1f);
                Assert.True(powers[top + 10] < powers[top]);
                // Ten frames after the peak the power is falling, and 40 to 50 frames after it,
                // past the bottom at about 86 frames, it is rising again.
                Assert.True(powers[top + 50] > powers[top + 40]);
            });
        }
    }
}
