// Stand-in for XNA 4.0 Microsoft.Xna.Framework.GamerServices.SignedInGamer: a profile signed in on
// one controller of this machine, signed in to LIVE through this stand-in.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInGamer : Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static new SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
            Presence = new GamerPresence();
            Privileges = new GamerPrivileges();
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get { return true; } }
        public GamerPresence Presence { get; private set; }
        public GamerPrivileges Privileges { get; private set; }
    }
}
