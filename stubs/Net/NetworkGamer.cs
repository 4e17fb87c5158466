// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Net.NetworkGamer: a gamer in a session. Every
// gamer of a session lives in this process, so each is local; no one has voice.
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(NetworkSession session, string gamertag)
        {
            Session = session;
            Gamertag = gamertag;
        }

        internal NetworkSession Session { get; private set; }

        public bool IsLocal { get { return this is LocalNetworkGamer; } }
        public bool IsHost { get { return Session.Host == this; } }
        public bool IsReady { get; set; }
        public bool HasVoice { get { return false; } }
        public bool IsTalking { get { return false; } }
        public bool IsMutedByLocalUser { get { return false; } }
    }
}
