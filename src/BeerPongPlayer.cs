/*
 * Plain data for a beer pong player, plus enums for player type and cup result.
 */
using Microsoft.Xna.Framework;

namespace ZenvoDor
{

    struct BeerPongPlayer
    {
        public string playerName;
        public BeerPongPlayerType playerType;
        public PlayerIndex playerNbr;
    }


    enum BeerPongPlayerType {Human, CPU};

    enum InCup { None = 0, InTarget, OwnShot };
}
