using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#region File Description
//-----------------------------------------------------------------------------
// CollectCollection.cs
//
// A collection that gathers items to remove in a separate garbage
// collection and removes them all at once when Collect is called
//
//-----------------------------------------------------------------------------
#endregion

namespace DalvaVo
{
  ///==================================
  /// <summary>
  /// A special utility class that collect objects 
  /// between sub classes.
  /// </summary>
  public sealed class CollectCollection<T> : Collection<T>
  {
    /// <summary>
    /// Items waiting to be removed from this collection
    /// </summary>
    private Collection<T> garbage;
    /// <summary>
    /// Assigning a new list replaces any pending garbage without removing it.
    /// </summary>
    public Collection<T> Garbage { set { this.garbage = value; } get { return garbage; } }
    public CollectCollection()
    {
      garbage = new Collection<T>();
    }
    /// <summary>
    /// Delete all existing garbage in the garbage collection
    /// and clean the garbage collection.
    /// </summary>
    public void Collect()
    {
      // Removal is deferred so items can be marked while this collection is being iterated. An
      // item that isn't present is simply not removed.
      for (int i = 0; i < garbage.Count; i++)
      {
        Remove(garbage[i]);
      }
      // Clearing stops a later Collect from trying the same items again.
      garbage.Clear();
    }
  }
}
