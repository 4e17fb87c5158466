/*
 * Holds one recorded score with its time, gamertag, game type, score, statistic and note, and
 * moves those fields through a Marshal in one fixed order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System;

namespace Highscores2
{
  public class Highscore
  {

    public DateTime   Date;      ///< when was this received?
    public string     Gamertag;  ///< who got it
    public string     Gametype;  ///< what game did they get it in
    public int        Score;     ///< current score (whatever that means)
    public int        Statistic; ///< current statistic
    public string     Note;      ///< an arbitrary note (optional)


    public Highscore()
    {
    }

    /// <summary>
    /// Falls back to the name "Guest" when no gamer is signed in at that player index.
    /// </summary>
    public Highscore(PlayerIndex ix, int score)
      : this ( (SignedInGamer.SignedInGamers[ix]==null) ? "Guest" : SignedInGamer.SignedInGamers[ix].Gamertag, score )
    {
    }

    /// <summary>
    /// Stamps the local current time, with an empty game type and note and a statistic of 0.
    /// </summary>
    public Highscore(string gamertag, int score)
      : this ( DateTime.Now, gamertag, "", score, 0, "" )
    {
    }

    public Highscore( DateTime date, string gamertag, string gametype, int score, int statistic, string note)
    {
      this.Date      = date;
      this.Gamertag  = gamertag;
      this.Gametype  = gametype;
      this.Score     = score;
      this.Statistic = statistic;
      this.Note      = note;
    }

    /// <summary>
    /// Reading and writing both go through this one sequence, so it defines the stored layout, and
    /// reordering the fields changes that layout.
    /// </summary>
    public virtual void MarshalThrough(Marshal m)
    {
      m.Marshal( "Date", ref Date );
      m.Marshal( "Gamertag", ref Gamertag );
      m.Marshal( "Gametype", ref Gametype );
      m.Marshal( "Score", ref Score );
      m.Marshal( "Statistic", ref Statistic );
      m.Marshal( "Note", ref Note );
    }
  }

}
