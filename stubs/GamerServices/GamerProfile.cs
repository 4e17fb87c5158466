// Stand-in for XNA 4.0 Microsoft.Xna.Framework.GamerServices.GamerProfile: a profile whose
// gamer picture is blank (a grey 64x64 bitmap).
using System.IO;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerProfile
    {
        const int Size = 64;

        public Stream GetGamerPicture()
        {
            MemoryStream bitmap = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(bitmap);
            int pixelBytes = Size * Size * 4;
            // File header, then a BITMAPINFOHEADER for 32-bit pixels.
            writer.Write((ushort)0x4D42);
            writer.Write(54 + pixelBytes);
            writer.Write(0);
            writer.Write(54);
            writer.Write(40);
            writer.Write(Size);
            writer.Write(Size);
            writer.Write((ushort)1);
            writer.Write((ushort)32);
            writer.Write(0);
            writer.Write(pixelBytes);
            writer.Write(new byte[16]);
            for (int i = 0; i < Size * Size; i++)
                writer.Write(unchecked((int)0xFF808080));
            writer.Flush();
            bitmap.Position = 0;
            return bitmap;
        }
    }
}
