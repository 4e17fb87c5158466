// Stand-ins for XNA 4.0 Microsoft.Xna.Framework.Net.AvailableNetworkSession and
// AvailableNetworkSessionCollection: the open sessions of this process that a find returned.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class AvailableNetworkSession
    {
        internal AvailableNetworkSession(NetworkSession session, IEnumerable<SignedInGamer> localGamers)
        {
            Session = session;
            LocalGamers = localGamers;
        }

        internal NetworkSession Session { get; private set; }

        public string HostGamertag
        {
            get { return Session.Host.Gamertag; }
        }

        public int CurrentGamerCount
        {
            get { return Session.AllGamers.Count; }
        }

        internal IEnumerable<SignedInGamer> LocalGamers { get; private set; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions)
            : base(sessions)
        {
        }
    }
}
