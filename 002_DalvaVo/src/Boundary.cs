using Microsoft.Xna.Framework;
using System.Xml.Serialization;


#region File Description
//-----------------------------------------------------------------------------
// Boundary.cs
//
// Stores two vectors A and B as Boundary
//
//-----------------------------------------------------------------------------
#endregion

namespace DalvaVo
{
  /// <summary>
  /// Represents a boundary between two vertices in A - B form
  /// </summary>
  public struct Boundary
  {
    public Vector2 A,B;
    public Vector2 MidPoint;
    
    public Boundary(Vector2 A, Vector2 B)
    {
      this.A = A;
      this.B = B;
      // MidPoint is computed only here. Assigning A or B later does not update it.
      MidPoint = new Vector2((A.X + B.X) / 2f, (A.Y + B.Y) / 2f);
    }
    public static Boundary Empty = new Boundary(Vector2.Zero, Vector2.Zero);
  }
}
