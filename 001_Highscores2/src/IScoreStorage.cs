using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Storage;

namespace Highscores2
{
  /// <summary>
  /// Carries the score plus its ranks when a new highscore is announced.
  /// </summary>
  public delegate void HighscoreEventHandler(object sender, HighscoreEventArgs e);

  /// <summary>
  /// Represents the behaviour required for classes that need to save and load highscores.
  /// </summary>
  public interface IScoreStorage : IDisposable
  {
    event EventHandler                 HighscoresChanged;
    event HighscoreEventHandler        NewHighscoreFound;
    event EventHandler                 LoadComplete;
    event EventHandler                 SaveComplete;
    /// <summary>
    /// Raised when no device has been assigned and one must be chosen before loading or saving.
    /// </summary>
    event EventHandler                 StorageDeviceNeeded;


    Microsoft.Xna.Framework.GamerServices.GamerServicesComponent GamerServices { get; set; }
    string[]                                                     Gametypes     { get; }

    /// <summary>
    /// True while a load or save is in progress.
    /// </summary>
    bool                               IsWorking     { get; }

    bool                               HasLoaded     { get; }

    /// <summary>
    /// Add a game type to the list available.
    /// </summary>
    void                               AddGameType(string type);

    /// <summary>
    /// Assign the device the storage will use to store highscores in.
    /// </summary>
    void                               SetDevice(StorageDevice dev);

    /// <summary>
    /// Prepare the manager to load from the assigned storage device.
    /// </summary>
    void                               StartLoading();

    /// <summary>
    /// Prepare the manager to save all current highscores to the assigned device.
    /// </summary>
    void                               StartSaving();


    /// <summary>
    /// Attempt to add a new highscore.
    /// </summary>
    void                               AddHighscore(Highscore data, bool fromNet);

    /// <summary>
    /// Keep only the highscores selected by the filter passed in.
    /// </summary>
    void                               KeepSomeHighscores(Storage.HighscoreFilter toKeep);

    /// <summary>
    /// Clears all scores currently loaded from disk.
    /// </summary>
    void                               ClearLoaded();


    /// <summary>
    /// Null arguments are presumably unconstrained; nMax caps the number of results returned.
    /// </summary>
    Highscore[]                        QueryHighscores(string    gamertag,
                                                       string    gametype,
                                                       int?      statistic,
                                                       int?      score,
                                                       int       nMax        );
    Highscore[]                        QueryGamerProgress(string    gamertag,
                                                          string    gametype,
                                                          int?      statistic,
                                                          int?      score,
                                                          int       nMax        );
    IEnumerable<Highscore>             QueryHighscores(Storage.HighscoreFilter filter);
  }

  /// <summary>
  /// One call per field serves both directions: the writer reads the ref value, the reader assigns
  /// it, so one MarshalThrough method handles saving and loading.
  /// </summary>
  public interface Marshal
  {
    /// <summary>
    /// The name argument is ignored by the binary marshals; only call order matters.
    /// </summary>
    void Marshal(string name, ref DateTime date);
    void Marshal(string name, ref string txt);
    void Marshal(string name, ref int    val);
  }
}
