// Stand-in for XNA 4.0 Microsoft.Xna.Framework.GamerServices.Gamer: a gamer's name, a tag the
// game keeps on it, the signed-in profiles and the profile lookup.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers
        {
            get { return SignedInGamer.SignedInGamers; }
        }

        public string Gamertag { get; protected set; }
        public object Tag { get; set; }

        public IAsyncResult BeginGetProfile(AsyncCallback callback, object asyncState)
        {
            return AsyncOperation.Begin(() => new GamerProfile(), callback, asyncState);
        }

        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            return AsyncOperation.End<GamerProfile>(result);
        }
    }
}
