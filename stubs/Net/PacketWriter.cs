// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Net.PacketWriter: collects the bytes of one
// packet, Vector2 included; SendData takes them and empties the writer.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        public void Write(Vector2 value)
        {
            Write(value.X);
            Write(value.Y);
        }

        internal byte[] TakeData()
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }
}
