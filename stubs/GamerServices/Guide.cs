// Stand-in for XNA 4.0 Microsoft.Xna.Framework.GamerServices.Guide: the system panels. The game
// is unpaid here, so IsTrialMode answers true; only a test's own SimulateTrialMode changes it.
// ShowSignIn signs one local profile in on PlayerIndex.One, named after the OS user.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static bool trialMode = true;

        public static bool IsTrialMode
        {
            get { return trialMode; }
        }

        public static bool SimulateTrialMode
        {
            get { return trialMode; }
            set { trialMode = value; }
        }

        /// <summary>
        /// No stand-in panel stays up, so the Guide is never showing between calls.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (SignedInGamer.SignedInGamers[PlayerIndex.One] == null)
                SignedInGamer.SignedInGamers.SignIn(new SignedInGamer(Environment.UserName, PlayerIndex.One));
        }

        /// <summary>
        /// There is no Marketplace here: nothing is bought and the game stays in trial mode.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// No other machine can be invited.
        /// </summary>
        public static void ShowGameInvite(PlayerIndex player, IEnumerable<Gamer> recipients)
        {
        }
    }
}
