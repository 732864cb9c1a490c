/*
 * Tracks one player's state during team selection: whether the pad is connected, whether the
 * player has joined, which side they picked and whether they are ready. Team 0 is the unassigned
 * middle, 1 is reached with Left and 2 with Right; each move is one step and stops at the ends.
 * Accept first joins and then, once a side is picked, marks the player ready, while Back undoes
 * these in reverse order. Each action returns whether it changed anything, and Update clears the
 * player when the pad disconnects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace ZenvoDor
{
    class PlayerInput
    {
        public bool isConnected;
        public bool hasJoined;
        public bool isReady;
        public PlayerIndex playerIndex;
        private int team;
        private int nbr;
        private String playerName;
        private Color playerColor;

        /// <summary>
        /// Numbers 1 to 3 map to pads One to Three with their colours, and any other number becomes
        /// pad Four in yellow. A controlling player starts joined, and every player starts marked
        /// connected until Update checks the pad.
        /// </summary>
        public PlayerInput(int playernbr, bool isControlling)
        {
            this.nbr = playernbr;
            this.playerName = "PLAYER " + playernbr;

            if (playernbr == 1)
            {
                this.playerColor = Color.LawnGreen;
                this.playerIndex = PlayerIndex.One;
            }
            else if (playernbr == 2)
            {
                this.playerColor = Color.Red;
                this.playerIndex = PlayerIndex.Two;
            }
            else if (playernbr == 3)
            {
                this.playerColor = Color.CornflowerBlue;
                this.playerIndex = PlayerIndex.Three;
            }
            else
            {
                this.playerColor = Color.Yellow;
                this.playerIndex = PlayerIndex.Four;
            }
            if (isControlling)
            {
                this.isConnected = true;
                this.hasJoined = true;
            }
            else
            {
                this.isConnected = true;
                this.hasJoined = false;
            }
            isReady = false;
        }

        //one update per frame
        public void Update()
        {
            //check connection, if disconnected reset
            //check every frame (ish)
            if (!GamePad.GetState(playerIndex).IsConnected)
            {
                isConnected = false;
            }
            else { isConnected = true; }
            // A disconnect resets team, joined and ready, so a player who plugs back in must join
            // and choose a side again.
            if (isConnected == false)
            {
                team = 0;
                hasJoined = false;
                isReady = false;
            }
        }
        //If the player wants to move left
        public bool Left()
        {
            bool changed = true;
            // Nothing moves while the player is disconnected, not joined or already ready; from
            // team 1, Left does nothing.
            if (!isConnected || !hasJoined || isReady)
            {
                changed = false;
            }
            else if (team == 2)
            {
                team = 0;
            }
            else if (team == 0)
            {
                team = 1;
            }
            else
            {
                changed = false;
            }
            return changed;//Return boolean attribute value of left unless on left do nothing
        }
        //If the player wants to move right
        public bool Right()
        {
            // Mirror of Left: 1 goes to 0, 0 goes to 2, and nothing happens from 2.
            bool changed = true;
            if (!isConnected || !hasJoined || isReady)
            {
                changed = false;
            }
            else if (team == 1)
            {
                team = 0;
            }
            else if (team == 0)
            {
                team = 2;
            }
            else
            {
                changed = false;
            }
            return changed;
        }
        //the player wants to accept
        public bool Accept()
        {
            // A second Accept marks the player ready only once a side other than 0 is chosen; a
            // joined player still in the middle gets false.
            bool changed = false;
            if (!isConnected)
            {
                changed = false;
            }
            else if (!hasJoined)
            {
                hasJoined = true;
                changed = true;
            }
            else if (!isReady && hasJoined && team != 0)
            {
                isReady = true;
                changed = true;
            }
            return changed;
        }
        //the player wants to back out of the ready state
        public bool Back(PlayerIndex? ControllingPlayer)
        {
            // Ready is undone before joining, so a ready player needs two Backs to leave.
            bool changed = false;
            if (!isConnected)
            {
                changed = false;
            }
            else if (isReady)
            {
                isReady = false;
                changed = true;
            }
            else if (hasJoined)
            {
                // The controlling player stays joined when pressing Back; with no controlling
                // player, any joined player can leave.
                if (playerIndex != ControllingPlayer || ControllingPlayer == null)
                {
                    hasJoined = false;
                    team = 0;
                    changed = true;
                }
            }
            return changed;
        }
        public PlayerIndex getPlayerIndex()
        {
            return this.playerIndex;
        }
        public int getPlayerNbr()
        {
            return this.nbr;
        }
        public Color getPlayerColor()
        {
            return this.playerColor;
        }
        public String getPlayerName()
        {
            return this.playerName;
        }
        public int getPlayerTeam()
        {
            return this.team;
        }
        public bool isPlayerConnected()
        {
            return this.isConnected;
        }
        public bool hasPlayerJoined()
        {
            return this.hasJoined;
        }
    }
}
