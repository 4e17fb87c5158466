using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace DalvaVo
{
  /// <summary>
  /// Represents a polygon containing two or more vertices
  /// since polygons only really have meaning with three or
  /// more vertices, that is the intended use of this class
  /// </summary>
  public class Polygon : IEnumerable<Vector2>
  {
    /// <summary>
    /// N comes from the array length at construction. The caller's array itself is stored as
    /// Points.
    /// </summary>
    public int N { get; private set; }
    public readonly Vector2[] Points;
    private float? area;
    
    private Vector2? centroid;

    public Polygon(params Vector2[] points)
    {

      N = points.Length;
      Points = points;
    }

    /// <summary>
    /// Calculates the area of a polygon, derived from the vertices.
    /// Note, the vertices should be in clockwise order.
    /// </summary>
    public float Area
    {
      get
      {
        // The area is cached after the first read, so changing Points afterwards leaves it
        // unchanged.
        if (area.HasValue)
          return area.Value;
        area = 0f;
        for (int i = 0; i < N; i++)
        {
          Vector2 start = this[i], end = this[(i + 1) % N];
          // This is the shoelace sum of cross products of consecutive vertices, the last with the
          // first included. For example, (0,0),(1,0),(1,1),(0,1) gives (0+1+1+0)/2 = 1.
          area += (start.X * end.Y) - (end.X * start.Y);
        }
        area = area.Value / 2f;
        return area.Value;
      }
    }

    /// <summary>
    /// Calculates the centroid of a polygon, derived from the vertices.
    /// Note, the vertices should be in clockwise order.
    /// </summary>
    public Vector2 Centroid
    {
      get
      {
        Vector2 c = Vector2.Zero;
        for (int i = 0; i < N; i++)
        {
          Vector2 start = this[i], end = this[(i + 1) % N];
          float fact = ((start.X * end.Y) - (end.X * start.Y));
          c.X += (start.X + end.X) * fact;
          c.Y += (start.Y + end.Y) * fact;
        }
        // A zero-area polygon makes this zero, so the coordinates come out infinite or NaN.
        float denominator = 6 * Area;
        c.X /= denominator;
        c.Y /= denominator;
        centroid = c;
        return centroid.Value;
      }
    }

    /// <summary>
    /// Determines whether the specified point lies within the polygon
    /// </summary>
    public bool ContainsPoint(Vector2 point)
    {
      int i, j;
      bool result = false;
      // j trails i, so every edge (j,i) is tested, including the last-to-first edge. Each crossing
      // to the right of the point flips the result.
      for (i = 0, j = N - 1; i < N; j = i++)
      {
        // The half-open Y test counts a shared vertex once and skips horizontal edges, so the
        // division never divides by zero.
        if ((this[i].Y <= point.Y && point.Y < this[j].Y ||
            this[j].Y <= point.Y && point.Y < this[i].Y) &&
            point.X < (this[j].X - this[i].X) * (point.Y -
            this[i].Y) / (this[j].Y - this[i].Y) + this[i].X) result = !result;
      }
      return result;
    }

    /// <summary>
    /// Finds the AB boundary of a given polygon
    /// </summary>
    public bool FindBoundary(Polygon polygon, out Boundary boundary)
    {
      // A shared edge is found when one vertex is shared and a neighbour of it is shared too.
      // Vertices are compared exactly, and the first such edge is returned.
      for (int i = 0; i < N; i++)
      {
        for (int j = 0; j < polygon.N; j++)
        {
          if (this[i] == polygon[j])
          {

            int Iprev = i == 0 ? N - 1 : i - 1;
            int Inext = (i + 1) % N;
            int Jprev = j == 0 ? polygon.N - 1 : j - 1;
            int Jnext = (j + 1) % polygon.N;
            if (this[Iprev] == polygon[Jprev] || this[Iprev] == polygon[Jnext])
            {
              boundary = new Boundary(this[i], this[Iprev]);
              return true;
            }
            else if (this[Inext] == polygon[Jprev] || this[Inext] == polygon[Jnext])
            {
              boundary = new Boundary(this[i], this[Inext]);
              return true;
            }
          }
        }
      }
      // When no shared edge is found, the result is false with an A-B pair of zero vectors.
      boundary = Boundary.Empty;
      return false;
    }

    /// <summary>
    /// Finds the AB boundary of a given polygon
    /// </summary>
    public bool FindBoundary2(Polygon polygon, out Boundary boundary)
    {
      for (int i = 0; i < N; i++)
      {
        for (int j = 0; j < polygon.N; j++)
        {
          // Vertices are matched by lying on the other polygon's edge from j to j+1 rather than by
          // equality. An exactly equal vertex is excluded here.
          if (IsPointOnLine(this[i], polygon[j], polygon[(j + 1) % polygon.N]) && (this[i] != polygon[j]))
          {

            int Iprev = i == 0 ? N - 1 : i - 1;
            int Inext = (i + 1) % N;
            if (IsPointOnLine(this[Iprev], polygon[j], polygon[(j + 1) % polygon.N]))
            {
              boundary = new Boundary(this[i], this[Iprev]);
              return true;
            }
            else if (IsPointOnLine(this[Inext], polygon[j], polygon[(j + 1) % polygon.N]))
            {
              boundary = new Boundary(this[i], this[Inext]);
              return true;
            }
          }
        }
      }
      boundary = Boundary.Empty;
      return false;
    }

    /// <summary>
    /// Calculate if a point is on a line defined by two other points P and Q
    /// </summary>
    /// <param name="R">The point in question</param>
    /// <param name="P">The first point on the line</param>
    /// <param name="Q">The second point on the line</param>
    public bool IsPointOnLine(Vector2 R, Vector2 P, Vector2 Q)
    {
      // This is twice the signed area of triangle P, Q, R, which is zero when R is collinear. For
      // example, P(0,0), Q(2,0), R(1,0) gives 2*0 - 0*1 = 0.
      float twiceArea = (Q.X - P.X) * (R.Y - P.Y) - (Q.Y - P.Y) * (R.X - P.X);

      // Its magnitude is compared with 0.1, whichever side of the line R lies on.
      if (Math.Abs(twiceArea) < 0.1)
        return true;
      return false;
    }

    /// <summary>
    /// OVERRIDE
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj is Polygon == false)
        return false;

      Polygon test = (Polygon)obj;
      if (test.N != N)
        return false;

      foreach (Vector2 point in Points)
      {
        // Point order is ignored; both polygons hold the same number of points.
        bool match = test.Points.Contains(point);
        if (!match)
          return false;
      }

      return true;
    }

    /// <summary>
    /// OVERRIDE
    /// </summary>
    public override int GetHashCode()
    {
      // Independent of point order, as Equals is.
      return Points.Distinct().Aggregate(0, (hash, point) => hash ^ point.GetHashCode());
    }

    public Vector2 this[int index]
    {
      get { return Points[index]; }
    }

    /// <summary>
    /// Enumerator for the polygons points
    /// </summary>
    /// <returns>enumerator</returns>
    public IEnumerator<Vector2> GetEnumerator()
    {
     // The enumerator runs over a copied list, so it is unaffected by writes to Points during
     // enumeration.
     return new List<Vector2>(Points).GetEnumerator();
    }

    /// <summary>
    /// Enumerator for the polygons points
    /// </summary>
    /// <returns>enumerator</returns>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return Points.GetEnumerator();
    }

  }
}
