// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Net.NetworkSessionJoinException: a join that found
// no session it could enter.
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkSessionJoinException : NetworkException
    {
        public NetworkSessionJoinException(NetworkSessionJoinError joinError)
            : base("Joining the session failed: " + joinError + ".")
        {
            JoinError = joinError;
        }

        public NetworkSessionJoinError JoinError { get; private set; }
    }
}
