/*
 * Writes and reads highscore fields as binary, with a writer and a reader driven by the same
 * Marshal calls; field names are ignored, so only the call order ties the two together.
 */
using System;
using System.IO;

namespace Highscores2
{
  public class WriteMarshal : Marshal
  {
    private BinaryWriter writer;

    public WriteMarshal(BinaryWriter bw)
    {
      writer = bw;
    }

    public void Marshal(string name, ref DateTime date)
    {
      // A DateTime is stored as its 64-bit tick count, which the reader turns back into a
      // DateTime.
      writer.Write( date.Ticks );
    }
    public void Marshal(string name, ref string txt)
    {
      writer.Write( txt );
    }
    public void Marshal(string name, ref int val)
    {
      writer.Write( val );
    }
  }

  public class ReadMarshal : Marshal
  {
    private BinaryReader reader;

    public ReadMarshal(BinaryReader br)
    {
      reader = br;
    }

    public void Marshal(string name, ref DateTime date)
    {
      date = new DateTime( reader.ReadInt64() );
    }
    public void Marshal(string name, ref string txt)
    {
      txt = reader.ReadString();
    }
    public void Marshal(string name, ref int val)
    {
      val = reader.ReadInt32();
    }
  }
}
