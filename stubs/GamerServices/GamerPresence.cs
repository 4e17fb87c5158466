// Stand-in for XNA 4.0 Microsoft.Xna.Framework.GamerServices.GamerPresence and
// GamerPresenceMode: what a profile tells others it is doing; here it is only kept.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public enum GamerPresenceMode
    {
        None,
        AtMenu,
        AtTheMainMenu,
        OnMainMenu,
        HostingSystemLinkGame,
        JoiningSystemLinkGame,
        WaitingForPlayers,
        WaitingInLobby,
    }
}
