/*
 * Carries a highscore, whether it arrived over the network, and three rank fields for event
 * handlers.
 */
using System;

namespace Highscores2
{
  public class HighscoreEventArgs : EventArgs
  {
    public Highscore  Score;
    public bool       FromNetwork;
    public int        RankInGamertag;
    public int        RankInGametype;
    public int        RankInGamertagAndGametype;
  }
}
