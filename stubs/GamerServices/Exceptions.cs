// Stand-ins for XNA 4.0 GamerPrivilegeException and NetworkException. The game names
// NetworkException in Microsoft.Xna.Framework.GamerServices (and unqualified in files importing
// both GamerServices and Net), so it exists once, here.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException()
            : base("The gamer lacks the privilege for this operation.")
        {
        }
    }

    public class NetworkException : Exception
    {
        public NetworkException(string message)
            : base(message)
        {
        }
    }
}
