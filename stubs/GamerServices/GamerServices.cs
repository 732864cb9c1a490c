// Stand-in for Microsoft.Xna.Framework.GamerServices, the Xbox LIVE app store and sign-in
// service that MonoGame does not have. It holds only the members the screen manager calls.
// The game is never bought here: it answers trial (unpaid) unless a test sets
// SimulateTrialMode itself, and no profile is ever signed in, so the marketplace never opens.

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The system guide: trial state and the marketplace.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// True until a test turns it off; nothing in the game sets it.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>
        /// There is no store to open; the game stays unpaid.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    /// <summary>
    /// A profile. None ever signs in here.
    /// </summary>
    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class SignedInGamer : Gamer
    {
    }

    /// <summary>
    /// The signed-in profile of each pad: always none.
    /// </summary>
    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }
}
