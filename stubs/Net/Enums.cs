// Stand-ins for the XNA 4.0 Microsoft.Xna.Framework.Net enumerations the game uses.
namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
    }

    public enum NetworkSessionState
    {
        Lobby,
        Playing,
        Ended,
    }

    public enum SendDataOptions
    {
        None,
        Reliable,
        InOrder,
        ReliableInOrder,
    }

    public enum NetworkSessionJoinError
    {
        SessionNotFound,
        SessionFull,
        SessionNotJoinable,
    }

    public enum NetworkSessionEndReason
    {
        ClientSignedOut,
        HostEndedSession,
    }
}
