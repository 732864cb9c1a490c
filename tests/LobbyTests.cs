/*
 * Drives the local lobby with virtual pads in the running game, then checks the seats, the teams
 * the match is built with, and who throws. The last two tests call PlayerInput directly; there a
 * seat call returns false when the press changes nothing.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace ZenvoDor.Tests
{
    /// <summary>
    /// The local game lobby and the seat rules it rests on.
    /// </summary>
    public class LobbyTests
    {
        /// <summary>
        /// Pad 1 opens the lobby from the start screen; trial is off, as Local Game needs.
        /// </summary>
        static LocalGameScreen OpenLobby(GameHarness h, VirtualPad pad)
        {
            Guide.SimulateTrialMode = false;
            // A on the start screen opens the main menu, and Down then A picks its second entry,
            // the one after the quick game that MatchTests starts with two Enters.
            pad.Press(PadButton.A, PadButton.DPadDown, PadButton.A);
            LocalGameScreen lobby = Assert.IsType<LocalGameScreen>(h.Top);
            Assert.Equal(PlayerIndex.One, lobby.ControllingPlayer);
            return lobby;
        }

        /// <summary>
        /// The current thrower's pad starts the power meter and throws short; the name on the
        /// result screen is returned, after pad 1 continues.
        /// </summary>
        static string Throw(GameHarness h, params VirtualPad[] pads)
        {
            BeerPong match = (BeerPong)h.Top;
            PlayerIndex thrower = match.beerPongTeams[match.currentTeam].GetCurrentPlayer().playerNbr;
            // Pads are passed in player order, so the thrower's PlayerIndex cast to int picks its
            // pad: PlayerIndex.Two gives pads[1].
            VirtualPad pad = pads[(int)thrower];
            pad.Press(PadButton.A);
            // 29 frames is the power MatchTests calls ShortFrames: the ball stops short, a miss,
            // so the match never ends during the loop.
            pad.Hold(29);
            pad.Press(PadButton.A);
            h.Until(() => h.Top is BeerPongScreen);
            string name = GameHarness.Field<string>(h.Top, "throwerName");
            pads[0].Press(PadButton.A);
            return name;
        }

        [Fact]
        public void ThreePadsChooseTeamsAndEachTeamThrowsFromItsFirstPlayer()
        {
            GameThread.Run(h =>
            {
                using (VirtualPad pad1 = new VirtualPad(h))
                using (VirtualPad pad2 = new VirtualPad(h))
                using (VirtualPad pad3 = new VirtualPad(h))
                {
                    LocalGameScreen lobby = OpenLobby(h, pad1);
                    // Pad 1 holds the controlling seat and starts joined, so Left alone moves it
                    // to team 1 and A readies it. Pads 2 and 3 first press A to join, then Right
                    // to team 2 and A to ready.
                    pad1.Press(PadButton.DPadLeft, PadButton.A);
                    pad2.Press(PadButton.A, PadButton.DPadRight, PadButton.A);
                    pad3.Press(PadButton.A, PadButton.DPadRight, PadButton.A);
                    PlayerInput[] seats = GameHarness.Field<PlayerInput[]>(lobby, "players");
                    // Seat 4 never joined, so its team stays 0.
                    Assert.Equal(new[] { 1, 2, 2, 0 }, seats.Select(seat => seat.getPlayerTeam()));
                    Assert.False(seats[3].isPlayerConnected());

                    // With every joined seat ready, pad 1's next A starts the match.
                    pad1.Press(PadButton.A);
                    h.Until(() => h.Top is BeerPong, 900);
                    BeerPong match = (BeerPong)h.Top;
                    Assert.Equal("Player 1", match.beerPongTeams[0].GetPlayerStrings());
                    Assert.Equal("Player 2,3", match.beerPongTeams[1].GetPlayerStrings());

                    string[] throwers = new string[4];
                    for (int i = 0; i < throwers.Length; i++)
                        throwers[i] = Throw(h, pad1, pad2, pad3);
                    // Teams alternate. Team 1's only player throws each time, while team 2 moves
                    // through its players, 2 then 3.
                    Assert.Equal(new[] { "Player 1", "Player 2", "Player 1", "Player 3" }, throwers);
                }
            });
        }

        [Fact]
        public void OnePadOnTeamTwoPlaysTheCpuWhichThrowsFirstByItself()
        {
            GameThread.Run(h =>
            {
                using (VirtualPad pad1 = new VirtualPad(h))
                {
                    OpenLobby(h, pad1);
                    // Right moves to team 2, A readies, and the next A starts the match, with the
                    // CPU filling team 1.
                    pad1.Press(PadButton.DPadRight, PadButton.A, PadButton.A);
                    h.Until(() => h.Top is BeerPong, 900);
                    BeerPong match = (BeerPong)h.Top;
                    Assert.Equal("CPU", match.beerPongTeams[0].GetPlayerStrings());
                    Assert.Equal("Player 1", match.beerPongTeams[1].GetPlayerStrings());

                    // No pad is pressed before this wait; either result screen is accepted.
                    h.Until(() => h.Top is BeerPongScreen || h.Top is BeerPongGameOverScreen);
                    Assert.Equal(1, match.beerPongTeams[0].nbrOfThrows);
                    Assert.Equal("CPU", GameHarness.Field<string>(h.Top, "throwerName"));
                }
            });
        }

        [Fact]
        public void ASeatJoinsChoosesATeamReadiesAndBacksOut()
        {
            PlayerInput seat = new PlayerInput(2, false);
            // Before joining, a team change is refused.
            Assert.False(seat.Right());

            Assert.True(seat.Accept());
            Assert.True(seat.hasPlayerJoined());
            // Readying needs a team.
            Assert.False(seat.Accept());

            // From no team (0), Left reaches team 1 and Right passes back through 0 to team 2; at
            // either end a further move is refused.
            Assert.True(seat.Left());
            Assert.Equal(1, seat.getPlayerTeam());
            Assert.False(seat.Left());
            Assert.True(seat.Right());
            Assert.True(seat.Right());
            Assert.Equal(2, seat.getPlayerTeam());
            Assert.False(seat.Right());

            Assert.True(seat.Accept());
            Assert.True(seat.isReady);
            // A ready seat cannot change team.
            Assert.False(seat.Left());

            // Back undoes one step at a time: first the ready, then the join, which also clears
            // the team. With nothing left to undo it returns false.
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
            Assert.False(controlling.Back(PlayerIndex.One));
            Assert.True(controlling.hasPlayerJoined());
            // With no controlling player any seat may leave.
            Assert.True(controlling.Back(null));

            PlayerInput unplugged = new PlayerInput(3, false);
            // isConnected is set directly to simulate an unplugged pad.
            unplugged.isConnected = false;
            Assert.False(unplugged.Accept());
            Assert.False(unplugged.hasPlayerJoined());
        }
    }
}
