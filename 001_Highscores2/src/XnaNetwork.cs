/*
 * Shares stored highscores over a local network session while a countdown set by Start runs,
 * driven by the game's component Update. Each update takes the elapsed time off the countdown;
 * when it runs out, or a network or privilege exception is caught, the session is disposed and
 * sharing stops. Session creation is asynchronous: BeginSession keeps the pending result in
 * creating, and a later update ends it once it has completed. While a session is open, each update
 * pumps it and dispatches incoming packets by their first byte. Each record goes out in its own
 * packet to every gamer who joins.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Highscores2
{
  /// <summary>
  /// Shares highscores over a network session for a while after Start: each gamer who joins is
  /// sent every record, as Highscore.MarshalThrough writes it, and the records received go to
  /// Storage as scores from the network.
  /// </summary>
  public class XnaNetwork : GameComponent
  {
    /// <summary>
    /// The type byte that starts a packet holding one highscore record.
    /// </summary>
    public const byte HighscorePacket = 1;

    /// <summary>
    /// How long scores are shared after Start.
    /// </summary>
    public const int SharingSeconds = 60;

    /// <summary>
    /// Built once when the type loads; the private constructor makes this the only instance, and
    /// base(null) leaves it tied to no game until Start adds it to one.
    /// </summary>
    private static readonly XnaNetwork instance = new XnaNetwork();

    public static XnaNetwork Instance
    {
      get { return instance; }
    }

    public event SessionEstablishedHandler SessionEstablished;
    public event GamerEventHandler         GamerJoined;
    public event MessageEventHandler       Message;

    /// <summary>
    /// Maps a packet's type byte to its handler; only HighscorePacket is registered, so Receive
    /// reads and skips the type byte of any other packet.
    /// </summary>
    private Dictionary<byte, PacketFunc> packetFuncs = new Dictionary<byte, PacketFunc>();
    private PacketWriter writer = new PacketWriter();
    private PacketReader reader = new PacketReader();
    private NetworkSession session;
    private IAsyncResult creating;
    /// <summary>
    /// Negative means not sharing, and Update then returns at once.
    /// </summary>
    private double secondsLeft = -1;
    /// <summary>
    /// The last kind reported; Report drops a repeat of it, so NotSignedIn, met on every update
    /// while no gamer is signed in, is raised once.
    /// </summary>
    private MessageEventArgs.Kind lastMessage = MessageEventArgs.Kind.None;

    private XnaNetwork()
      : base(null)
    {
      packetFuncs.Add(HighscorePacket, ReceiveHighscore);
    }

    /// <summary>
    /// Whole seconds until sharing ends; -1 when not sharing.
    /// </summary>
    public int SecondsLeft
    {
      // Rounds up, so 12.3 seconds left reads as 13.
      get { return secondsLeft < 0 ? -1 : (int)Math.Ceiling(secondsLeft); }
    }

    public SessionType SessionType
    {
      get { return session == null ? SessionType.None : SessionType.HighscoresOnly; }
    }

    /// <summary>
    /// Joins the game's update loop and starts sharing scores for SharingSeconds.
    /// </summary>
    public void Start(Game game)
    {
      if (!game.Components.Contains(this))
        game.Components.Add(this);
      // Calling Start again restarts the countdown from 60 without adding the component twice.
      secondsLeft = SharingSeconds;
    }

    public void StopSharingScores()
    {
      secondsLeft = -1;
      // Clearing the pending create lets the next Start begin a new one.
      creating = null;
      if (session != null)
      {
        session.Dispose();
        session = null;
      }
    }

    public override void Update(GameTime gameTime)
    {
      if (secondsLeft < 0)
        return;
      // At 1/60 second per frame, 60 seconds last 3600 updates.
      secondsLeft -= gameTime.ElapsedGameTime.TotalSeconds;
      if (secondsLeft < 0)
      {
        StopSharingScores();
        return;
      }
      try
      {
        // No session and nothing pending begins a create; a completed create is ended; otherwise
        // the create is still pending. When BeginSession returns without creating, the next update
        // tries again.
        if (session == null && creating == null)
          BeginSession();
        else if (session == null && creating.IsCompleted)
          EndSession();
        // Checked again so a session ended this update is pumped at once.
        if (session != null)
        {
          session.Update();
          Receive();
        }
      }
      catch (Exception e) when (e is NetworkException || e is GamerPrivilegeException)
      {
        Report(MessageEventArgs.Kind.NetworkError);
        StopSharingScores();
      }
    }

    #region Session

    /// <summary>
    /// Waits for a signed-in gamer, then opens a local session: the game's own System Link and
    /// LIVE searches never list it.
    /// </summary>
    private void BeginSession()
    {
      SignedInGamer gamer = SignedInGamer.SignedInGamers.Count > 0 ? SignedInGamer.SignedInGamers[0] : null;
      if (gamer == null)
      {
        Report(MessageEventArgs.Kind.NotSignedIn);
        return;
      }
      if (!gamer.Privileges.AllowOnlineSessions)
      {
        Report(MessageEventArgs.Kind.OnlineNotAllowed);
        StopSharingScores();
        return;
      }
      // A local session for at most 4 gamers with no private slots.
      creating = NetworkSession.BeginCreate(NetworkSessionType.Local, new SignedInGamer[] { gamer },
                                            4, 0, null, null, null);
    }

    private void EndSession()
    {
      session = NetworkSession.EndCreate(creating);
      creating = null;
      session.GamerJoined += SessionGamerJoined;
      if (SessionEstablished != null)
      {
        SessionEstablishedEventArgs e = new SessionEstablishedEventArgs();
        e.Session = session;
        SessionEstablished(this, e);
      }
    }

    private void SessionGamerJoined(object sender, GamerJoinedEventArgs e)
    {
      // The type byte goes first so Receive can dispatch the packet; each record is sent reliably
      // and in order to the joining gamer alone.
      foreach (Highscore h in Storage.Instance.QueryHighscores(s => true))
      {
        writer.Write(HighscorePacket);
        h.MarshalThrough(new WriteMarshal(writer));
        session.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder, e.Gamer);
      }
      if (GamerJoined != null)
      {
        GamerEventArgs args = new GamerEventArgs();
        args.Gamer  = e.Gamer;
        args.Joined = true;
        GamerJoined(this, args);
      }
    }

    private void Report(MessageEventArgs.Kind kind)
    {
      if (kind == lastMessage)
        return;
      lastMessage = kind;
      if (Message != null)
      {
        MessageEventArgs e = new MessageEventArgs();
        e.Message = kind;
        Message(this, e);
      }
    }

    #endregion

    #region Packets

    private void Receive()
    {
      foreach (LocalNetworkGamer gamer in session.LocalGamers)
      {
        // Drains every waiting packet on this update, reading each through the shared reader.
        while (gamer.IsDataAvailable)
        {
          NetworkGamer sender;
          gamer.ReceiveData(reader, out sender);
          byte type = reader.ReadByte();
          PacketFunc func;
          if (packetFuncs.TryGetValue(type, out func))
            func(gamer, reader, sender, type);
        }
      }
    }

    private void ReceiveHighscore(LocalNetworkGamer player, PacketReader reader, NetworkGamer sender, byte type)
    {
      Highscore h = new Highscore();
      h.MarshalThrough(new ReadMarshal(reader));
      // Marked as from the network; Storage ignores a record equal in all fields to one it holds.
      Storage.Instance.AddHighscore(h, true);
    }

    #endregion
  }
}
