// Stand-in for XNA 4.0 Microsoft.Xna.Framework.GamerServices.SignedInGamerCollection: the
// profiles signed in on this machine, looked up by controller (null where no one is signed in).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection()
            : base(new List<SignedInGamer>())
        {
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                    if (gamer.PlayerIndex == index)
                        return gamer;
                return null;
            }
        }

        internal void SignIn(SignedInGamer gamer)
        {
            Items.Add(gamer);
        }
    }
}
