// Stand-in for Microsoft.Xna.Framework.GamerServices (the Xbox LIVE sign-in and marketplace
// services), which MonoGame does not have. Only the members the game calls. Every pad has one
// local profile that is not signed in to LIVE, the game is always in trial, and the
// marketplace sells nothing; only a test can set the game paid.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }

    public static class Guide
    {
        /// <summary>True (unpaid); only a test's own call sets it.</summary>
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>Kept for the caller; it never ends the trial.</summary>
        public static bool SimulateTrialMode { get; set; }

        public static bool IsVisible { get { return false; } }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    public sealed class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }

        public string Gamertag { get; protected set; }
    }

    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag)
        {
            Gamertag = gamertag;
            Privileges = new GamerPrivileges();
        }

        public bool IsSignedInToLive { get { return false; } }

        public GamerPrivileges Privileges { get; private set; }
    }

    /// <summary>One local profile a pad, the same object on every call.</summary>
    public sealed class SignedInGamerCollection
    {
        readonly SignedInGamer[] gamers =
        {
            new SignedInGamer("Player1"), new SignedInGamer("Player2"),
            new SignedInGamer("Player3"), new SignedInGamer("Player4")
        };

        public SignedInGamer this[PlayerIndex index] { get { return gamers[(int)index]; } }
    }
}
