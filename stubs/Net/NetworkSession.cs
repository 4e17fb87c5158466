// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Net.NetworkSession (Local, System Link and LIVE
// sessions). There are no other machines: a session holds the gamers of this process, the find
// calls see the open sessions of this process, and a packet sent reaches every gamer of the
// session, the sender included. Packets and events wait for Update.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkSession : IDisposable
    {
        static readonly List<NetworkSession> openSessions = new List<NetworkSession>();

        readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        List<Action> pending = new List<Action>();

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        NetworkSession(NetworkSessionType sessionType, int maxGamers)
        {
            SessionType = sessionType;
            // XNA requires maxGamers from 2 to 31. This stub keeps any value, and at 0 or below
            // JoinError reports the session as full.
            MaxGamers = maxGamers;
            SessionState = NetworkSessionState.Lobby;
            AllGamers = new ReadOnlyCollection<NetworkGamer>(allGamers);
            LocalGamers = new ReadOnlyCollection<LocalNetworkGamer>(localGamers);
        }

        public ReadOnlyCollection<NetworkGamer> AllGamers { get; private set; }
        public ReadOnlyCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public NetworkSessionType SessionType { get; private set; }
        public NetworkSessionState SessionState { get; private set; }
        public int MaxGamers { get; set; }
        public bool AllowHostMigration { get; set; }
        public bool AllowJoinInProgress { get; set; }
        public bool IsDisposed { get; private set; }

        public NetworkGamer Host
        {
            get { return allGamers.Count > 0 ? allGamers[0] : null; }
        }

        public bool IsHost
        {
            get { return Host != null && Host.IsLocal; }
        }

        public bool IsEveryoneReady
        {
            get { return allGamers.TrueForAll(gamer => gamer.IsReady); }
        }

        #region Create, find and join

        /// <summary>
        /// XNA holds privateGamerSlots back for invited gamers and publishes sessionProperties to
        /// searchers. This stub ignores both arguments.
        /// </summary>
        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties,
            AsyncCallback callback, object asyncState)
        {
            return AsyncOperation.Begin(() =>
            {
                NetworkSession session = new NetworkSession(sessionType, maxGamers);
                session.Join(localGamers);
                lock (openSessions)
                    openSessions.Add(session);
                return session;
            }, callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return AsyncOperation.End<NetworkSession>(result);
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            return AsyncOperation.Begin(() =>
            {
                List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
                lock (openSessions)
                    foreach (NetworkSession session in openSessions)
                        if (session.SessionType == sessionType && session.JoinError() == null)
                            found.Add(new AvailableNetworkSession(session, localGamers));
                return new AvailableNetworkSessionCollection(found);
            }, callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return AsyncOperation.End<AvailableNetworkSessionCollection>(result);
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            return AsyncOperation.Begin(() => availableSession.Session.JoinOrThrow(availableSession.LocalGamers),
                callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return AsyncOperation.End<NetworkSession>(result);
        }

        /// <summary>
        /// No invitation can come from another machine: this joins the first open session of this
        /// process that is not a local one.
        /// </summary>
        public static IAsyncResult BeginJoinInvited(IEnumerable<SignedInGamer> localGamers, AsyncCallback callback, object asyncState)
        {
            return AsyncOperation.Begin(() =>
            {
                NetworkSession invited;
                lock (openSessions)
                    invited = openSessions.Find(session => session.SessionType != NetworkSessionType.Local);
                if (invited == null)
                    throw new NetworkSessionJoinException(NetworkSessionJoinError.SessionNotFound);
                return invited.JoinOrThrow(localGamers);
            }, callback, asyncState);
        }

        public static NetworkSession EndJoinInvited(IAsyncResult result)
        {
            return AsyncOperation.End<NetworkSession>(result);
        }

        NetworkSessionJoinError? JoinError()
        {
            if (IsDisposed)
                return NetworkSessionJoinError.SessionNotFound;
            if (allGamers.Count >= MaxGamers)
                return NetworkSessionJoinError.SessionFull;
            if (SessionState != NetworkSessionState.Lobby && !AllowJoinInProgress)
                return NetworkSessionJoinError.SessionNotJoinable;
            return null;
        }

        NetworkSession JoinOrThrow(IEnumerable<SignedInGamer> signedInGamers)
        {
            NetworkSessionJoinError? error = JoinError();
            if (error != null)
                throw new NetworkSessionJoinException(error.Value);
            Join(signedInGamers);
            return this;
        }

        /// <summary>
        /// Adds each profile not yet in the session; GamerJoined follows on Update.
        /// </summary>
        void Join(IEnumerable<SignedInGamer> signedInGamers)
        {
            foreach (SignedInGamer signedInGamer in signedInGamers)
            {
                if (localGamers.Exists(gamer => gamer.SignedInGamer == signedInGamer))
                    continue;
                LocalNetworkGamer joined = new LocalNetworkGamer(this, signedInGamer);
                allGamers.Add(joined);
                localGamers.Add(joined);
                pending.Add(() => Raise(GamerJoined, new GamerJoinedEventArgs(joined)));
            }
        }

        #endregion

        public void StartGame()
        {
            // In XNA only the host may call this, and only from the lobby. This stub checks
            // neither.
            SessionState = NetworkSessionState.Playing;
            pending.Add(() => Raise(GameStarted, new GameStartedEventArgs()));
        }

        /// <summary>
        /// The session goes back to its lobby, where everyone must get ready again.
        /// </summary>
        public void EndGame()
        {
            // Likewise, this stub does not require the host or the Playing state.
            SessionState = NetworkSessionState.Lobby;
            foreach (NetworkGamer gamer in allGamers)
                gamer.IsReady = false;
        }

        /// <summary>
        /// Delivers the packets sent and raises the events that happened since the last Update.
        /// </summary>
        public void Update()
        {
            List<Action> due = pending;
            pending = new List<Action>();
            foreach (Action action in due)
                if (!IsDisposed)
                    action();
        }

        internal void Send(NetworkGamer sender, byte[] data, NetworkGamer recipient)
        {
            pending.Add(() =>
            {
                foreach (LocalNetworkGamer gamer in localGamers)
                    if (recipient == null || recipient == gamer)
                        gamer.Deliver(sender, data);
            });
        }

        void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Ends the session for every gamer in it: they are all of this process.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            SessionState = NetworkSessionState.Ended;
            lock (openSessions)
                openSessions.Remove(this);
            Raise(SessionEnded, new NetworkSessionEndedEventArgs(NetworkSessionEndReason.HostEndedSession));
        }
    }

    /// <summary>
    /// Stand-in for XNA's session search properties: the callers pass none, which matches any.
    /// </summary>
    public class NetworkSessionProperties
    {
    }
}
