using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ZenvoDor.Tests
{
    /// <summary>
    /// The local game lobby and the seat rules it rests on.
    /// </summary>
    public class LobbyTests
    {
        [Fact]
        public void TheLobbyFollowsThePadsAndStartsCpuAgainstCpuWithNobodyJoined()
        {
            GameThread.Run(h =>
            {
                Guide.SimulateTrialMode = false;
                h.Press(Keys.Enter, Keys.Down, Keys.Enter);
                LocalGameScreen lobby = Assert.IsType<LocalGameScreen>(h.Top);
                Assert.Equal(PlayerIndex.One, lobby.ControllingPlayer);

                // No pad is connected here, so every seat shows NOT CONNECTED, the joined
                // controlling seat included.
                PlayerInput[] seats = GameHarness.Field<PlayerInput[]>(lobby, "players");
                Assert.All(seats, seat => Assert.False(seat.isPlayerConnected() || seat.hasPlayerJoined()));

                h.Press(Keys.Escape);
                h.Until(() => h.Top is MainMenuScreen);

                h.Press(Keys.Enter, Keys.Down, Keys.Down, Keys.A);
                Assert.IsType<LoadingScreen>(h.Top);
                h.Until(() => h.Top is BeerPong, 900);
                BeerPong match = (BeerPong)h.Top;
                Assert.All(match.beerPongTeams, team =>
                    Assert.Equal(BeerPongPlayerType.CPU, team.GetCurrentPlayer().playerType));

                // The CPU of team 1 throws by itself.
                h.Until(() => h.Top is BeerPongScreen || h.Top is BeerPongGameOverScreen);
                Assert.Equal(1, match.beerPongTeams[0].nbrOfThrows);
            });
        }

        [Fact]
        public void ASeatJoinsChoosesATeamReadiesAndBacksOut()
        {
            PlayerInput seat = new PlayerInput(2, false);
            Assert.Equal(PlayerIndex.Two, seat.getPlayerIndex());
            Assert.False(seat.Right());

            Assert.True(seat.Accept());
            Assert.True(seat.hasPlayerJoined());
            // Readying needs a team.
            Assert.False(seat.Accept());

            Assert.True(seat.Left());
            Assert.Equal(1, seat.getPlayerTeam());
            Assert.False(seat.Left());
            Assert.True(seat.Right());
            Assert.True(seat.Right());
            Assert.Equal(2, seat.getPlayerTeam());
            Assert.False(seat.Right());

            Assert.True(seat.Accept());
            Assert.True(seat.isReady);
            Assert.False(seat.Left());

            Assert.True(seat.Back(PlayerIndex.One));
            Assert.False(seat.isReady);
            Assert.True(seat.Back(PlayerIndex.One));
            Assert.False(seat.hasPlayerJoined());
            Assert.Equal(0, seat.getPlayerTeam());
            Assert.False(seat.Back(PlayerIndex.One));
        }

        [Fact]
        public void TheControllingSeatStartsJoinedAndCannotLeaveAndADisconnectedSeatDoesNothing()
        {
            PlayerInput controlling = new PlayerInput(1, true);
            Assert.True(controlling.hasPlayerJoined());
            Assert.False(controlling.Back(PlayerIndex.One));
            Assert.True(controlling.hasPlayerJoined());
            // With no controlling player any seat may leave.
            Assert.True(controlling.Back(null));

            PlayerInput unplugged = new PlayerInput(3, false);
            unplugged.isConnected = false;
            Assert.False(unplugged.Accept());
            Assert.False(unplugged.hasPlayerJoined());
        }
    }
}
