/*
 * Plays quick games against the CPU in the running game through the keyboard, reading private
 * fields of the screens to check results. The tests cover aim limits, hits and misses, the six-cup
 * re-rack, the replay controls, the end of a match with a rematch, trial mode and pausing. Throws
 * use fixed power frame counts so that each lands in a known place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ZenvoDor.Tests
{
    /// <summary>
    /// Quick games against the CPU, played with the keyboard in the running game.
    /// </summary>
    public class MatchTests
    {
        /// <summary>
        /// Power runs for this many frames before the throw: straight down the table it drops
        /// into the front cup of the full rack (index 9).
        /// </summary>
        const int FrontCupFrames = 31;
        /// <summary>
        /// This one lands short on the table and stops there.
        /// </summary>
        const int ShortFrames = 29;

        static BeerPong StartQuickGame(GameHarness h, bool trial)
        {
            // SimulateTrialMode is static, so each test sets it before the match starts rather
            // than relying on an earlier test's value.
            Guide.SimulateTrialMode = trial;
            // Enter on the start screen opens the main menu, and Enter again picks its first
            // entry, the quick game.
            h.Press(Keys.Enter, Keys.Enter);
            h.Until(() => h.Top is BeerPong, 900);
            return (BeerPong)h.Top;
        }

        /// <summary>
        /// Space starts the power meter and, the given frames later, throws.
        /// </summary>
        static void Throw(GameHarness h, int powerFrames)
        {
            h.Press(Keys.Space);
            h.Hold(powerFrames);
            h.Press(Keys.Space);
            // Either screen may come up, since a hit on the last cup, or any hit in trial, ends
            // the match instead.
            h.Until(() => h.Top is BeerPongScreen || h.Top is BeerPongGameOverScreen);
        }

        static int CupHit(GameScreen result)
        {
            return GameHarness.Field<int>(result, "cupHit");
        }

        [Fact]
        public void AHumanMissThenTheCpuThrowsByItself()
        {
            GameThread.Run(h =>
            {
                BeerPong match = StartQuickGame(h, false);
                BeerPongTeam human = match.beerPongTeams[0];
                BeerPongTeam cpu = match.beerPongTeams[1];
                Assert.Equal(0, match.currentTeam);
                // Team numbers here count from 1, so team index 0 starts from GetBallInitPos(1).
                Assert.Equal(Trajectory.GetBallInitPos(1), GameHarness.Field<Trajectory>(match, "trajectory").ballPos);

                // Left turns the aim, Up raises it; both stay in their ranges.
                h.Hold(300, Keys.Left, Keys.Up);
                // 300 frames of Left and Up is more than either needs, so these are the end values
                // of the sideways and elevation ranges.
                Assert.Equal(-30f, GameHarness.Field<float>(match, "sideways"));
                Assert.Equal(65f, GameHarness.Field<float>(match, "elevation"));
                h.Hold(90, Keys.Right, Keys.Down);

                Throw(h, ShortFrames);
                Assert.Equal(-1, CupHit(h.Top));
                Assert.Equal("Player 1", GameHarness.Field<string>(h.Top, "throwerName"));
                Assert.Equal(1, human.nbrOfThrows);
                Assert.Equal(0, human.score);
                Assert.Equal(10, cpu.cups.Count);

                // Continue hands the turn to team index 1 and moves the ball to team 2's start.
                h.Press(Keys.Enter);
                Assert.Equal(1, match.currentTeam);
                Assert.Equal(Trajectory.GetBallInitPos(2), GameHarness.Field<Trajectory>(match, "trajectory").ballPos);

                // No key is pressed: the CPU throws and its result comes up.
                h.Until(() => h.Top is BeerPongScreen || h.Top is BeerPongGameOverScreen);
                Assert.Equal(1, cpu.nbrOfThrows);
                Assert.Equal("CPU", GameHarness.Field<string>(h.Top, "throwerName"));
            });
        }

        [Fact]
        public void AHitTakesItsCupAwayAndSixCupsAreRacked()
        {
            GameThread.Run(h =>
            {
                BeerPong match = StartQuickGame(h, false);
                BeerPongTeam target = match.beerPongTeams[1];
                // Kept to check later that the hit cup is gone from the new rack.
                Vector3 frontCup = target.cups[9];
                // Seven cups left, the front one last.
                target.cups.RemoveRange(6, 3);

                Throw(h, FrontCupFrames);
                // After RemoveRange(6, 3) the old front cup, index 9, sits at index 6, so that is
                // the index the hit reports.
                Assert.Equal(6, CupHit(h.Top));
                Assert.Equal(1, match.beerPongTeams[0].score);
                // The score counts at once, but the cup stays until Continue.
                Assert.Equal(7, target.cups.Count);

                h.Press(Keys.Enter);
                // A new team 2 rack, cut to its first six cups and laid out by PosCups, gives the
                // positions the six remaining cups should be re-racked to; the one-player list
                // only fills the constructor.
                BeerPongTeam sixRack = new BeerPongTeam(2, new List<BeerPongPlayer> { default(BeerPongPlayer) });
                sixRack.cups.RemoveRange(6, 4);
                GameHarness.Field<Trajectory>(match, "trajectory").PosCups(sixRack);
                Assert.Equal(sixRack.cups, target.cups);
                Assert.DoesNotContain(frontCup, target.cups);
                Assert.Equal(1, match.currentTeam);
            });
        }

        [Fact]
        public void TheReplayPlaysPausesOrbitsAndReturnsToTheResult()
        {
            GameThread.Run(h =>
            {
                BeerPong match = StartQuickGame(h, false);
                Throw(h, FrontCupFrames);
                BeerPongScreen result = Assert.IsType<BeerPongScreen>(h.Top);

                h.Press(Keys.X);
                ReplayScreen replay = Assert.IsType<ReplayScreen>(h.Top);
                Assert.Equal(PlayerIndex.One, replay.ControllingPlayer);
                ReplayData data = GameHarness.Field<ReplayData>(replay, "replayData");
                // The hit cup is still in the replay.
                Assert.Equal(20, data.cupsPos.Count);
                Assert.Equal("Player 1", data.GetPlayerText());

                // Thirty frames of playback move the replay clock forward.
                h.Frames(30);
                Assert.True(data.time > 0);
                h.Press(Keys.Space);
                Assert.False(data.isReplayPlaying());
                int pausedAt = data.time;
                Matrix view = data.getView();
                // While paused, Left moves the camera without advancing time.
                h.Hold(10, Keys.Left);
                Assert.Equal(pausedAt, data.time);
                Assert.NotEqual(view, data.getView());

                h.Press(Keys.Space);
                Assert.True(data.isReplayPlaying());
                h.Press(Keys.X);
                // X leaves the replay and the same result screen returns; the target's rack is
                // still full because nobody has continued.
                h.Until(() => h.Top == result);
                Assert.Equal(10, match.beerPongTeams[1].cups.Count);
            });
        }

        [Fact]
        public void TheLastCupEndsTheMatchWithItsSummaryAndARematchStartsOver()
        {
            GameThread.Run(h =>
            {
                BeerPong match = StartQuickGame(h, false);
                BeerPongTeam human = match.beerPongTeams[0];
                BeerPongTeam cpu = match.beerPongTeams[1];

                Throw(h, ShortFrames);
                // The time after one throw, to show that totalTime grows with the second.
                TimeSpan missTime = human.totalTime;
                h.Press(Keys.Enter);
                h.Until(() => h.Top is BeerPongScreen);
                h.Press(Keys.Enter);

                // Only the old front cup, index 9, is left, the one FrontCupFrames hits.
                cpu.cups.RemoveRange(0, 9);
                Throw(h, FrontCupFrames);
                Assert.IsType<BeerPongGameOverScreen>(h.Top);
                Assert.Equal(2, human.nbrOfThrows);
                Assert.Equal(1, human.score);
                Assert.True(human.totalTime > missTime);
                Assert.Equal(1, cpu.nbrOfThrows);
                h.Frames(8);

                // X on the game-over screen starts a rematch in the same match screen, with every
                // team reset.
                h.Press(Keys.X);
                Assert.Same(match, h.Top);
                Assert.All(match.beerPongTeams, team =>
                {
                    Assert.Equal(10, team.cups.Count);
                    Assert.Equal(0, team.nbrOfThrows);
                    Assert.Equal(0, team.score);
                    Assert.Equal(TimeSpan.Zero, team.totalTime);
                });
                Assert.Equal(0, match.currentTeam);
                Assert.Equal(Trajectory.GetBallInitPos(1), GameHarness.Field<Trajectory>(match, "trajectory").ballPos);
            });
        }

        [Fact]
        public void InTrialTheFirstHitEndsTheMatch()
        {
            GameThread.Run(h =>
            {
                BeerPong match = StartQuickGame(h, true);
                Throw(h, FrontCupFrames);
                Assert.IsType<BeerPongGameOverScreen>(h.Top);
                // In trial the hit ends the match and the rack keeps all ten cups.
                Assert.Equal(10, match.beerPongTeams[1].cups.Count);

                // Done returns to the menus.
                h.Press(Keys.Enter);
                h.Until(() => h.Top is MainMenuScreen);
                // The match screen is gone from the stack, not just covered.
                Assert.Null(h.Find<BeerPong>());
            });
        }

        [Fact]
        public void PauseResumesAndQuitReturnsToTheMenus()
        {
            GameThread.Run(h =>
            {
                BeerPong match = StartQuickGame(h, false);
                h.Press(Keys.Escape);
                Assert.IsType<PauseMenuScreen>(h.Top);
                h.Press(Keys.Enter);
                h.Until(() => h.Top == match);

                // Down twice reaches the pause menu's third entry, which opens the quit
                // confirmation.
                h.Press(Keys.Escape, Keys.Down, Keys.Down, Keys.Enter);
                Assert.Equal("Are you sure you want to quit this game?", GameHarness.Field<string>(h.Top, "message"));
                h.Press(Keys.Enter);
                h.Until(() => h.Top is MainMenuScreen);
                Assert.Equal(new[] { typeof(BackgroundScreen), typeof(StartScreen), typeof(MainMenuScreen) },
                             h.Screens.GetScreens().Select(s => s.GetType()));
            });
        }
    }
}
