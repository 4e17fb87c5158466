using System;

namespace Highscores2
{
  /// <summary>
  /// The clock highscores are stamped with: local time, as Highscore stamps it.
  /// </summary>
  public static class Timing
  {
    public static long NowTicks
    {
      get { return DateTime.Now.Ticks; }
    }
  }
}
