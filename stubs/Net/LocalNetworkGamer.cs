// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Net.LocalNetworkGamer: a signed-in profile of this
// process in a session. SendData hands the packet to the session, which delivers it on Update to
// every gamer (the sender included) or to the one recipient; packets wait here until read.
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class LocalNetworkGamer : NetworkGamer
    {
        readonly Queue<KeyValuePair<NetworkGamer, byte[]>> received = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, SignedInGamer signedInGamer)
            : base(session, signedInGamer.Gamertag)
        {
            SignedInGamer = signedInGamer;
        }

        public SignedInGamer SignedInGamer { get; private set; }

        public bool IsDataAvailable
        {
            get { return received.Count > 0; }
        }

        public void SendData(PacketWriter data, SendDataOptions options)
        {
            SendData(data, options, null);
        }

        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            Session.Send(this, data.TakeData(), recipient);
        }

        /// <summary>
        /// Fills the reader with the oldest waiting packet and returns its length.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet = received.Dequeue();
            sender = packet.Key;
            data.Fill(packet.Value);
            return packet.Value.Length;
        }

        internal void Deliver(NetworkGamer sender, byte[] data)
        {
            received.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(sender, data));
        }
    }
}
