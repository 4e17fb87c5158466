using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Storage;

namespace Highscores2
{
  /// <summary>
  /// Keeps the highscores of each game type in memory, ranks new ones, and loads and saves them
  /// all in one file of a storage container.
  /// </summary>
  public class Storage : IScoreStorage
  {
    /// <summary>
    /// Selects records: true keeps or returns the record passed in.
    /// </summary>
    public delegate bool HighscoreFilter(Highscore score);

    public const string ContainerName = "Highscores2";
    public const string FileName      = "Highscores.dat";

    private static readonly Storage instance = new Storage();

    public static Storage Instance
    {
      get { return instance; }
    }

    private Dictionary<string, List<Highscore>> scores = new Dictionary<string, List<Highscore>>();
    private StorageDevice device;

    public event EventHandler                 HighscoresChanged;
    public event HighscoreEventHandler        NewHighscoreFound;
    public event EventHandler                 LoadComplete;
    public event EventHandler                 SaveComplete;
    public event EventHandler                 StorageDeviceNeeded;

    public Microsoft.Xna.Framework.GamerServices.GamerServicesComponent GamerServices { get; set; }

    public string[] Gametypes
    {
      get { return scores.Keys.ToArray(); }
    }

    public bool IsWorking { get; private set; }
    public bool HasLoaded { get; private set; }

    public void AddGameType(string type)
    {
      if (!scores.ContainsKey(type))
        scores.Add(type, new List<Highscore>());
    }

    public void SetDevice(StorageDevice dev)
    {
      device = dev;
    }

    #region Ranking

    /// <summary>
    /// Adds the record under its game type and announces it with its three ranks. A record
    /// already held with the same fields (a score shared back over the network, or loaded
    /// again) is ignored.
    /// </summary>
    public void AddHighscore(Highscore data, bool fromNet)
    {
      if (!Insert(data))
        return;
      if (NewHighscoreFound != null)
      {
        HighscoreEventArgs e = new HighscoreEventArgs();
        e.Score                     = data;
        e.FromNetwork               = fromNet;
        e.RankInGamertag            = Rank(data, h => h.Gamertag == data.Gamertag);
        e.RankInGametype            = Rank(data, h => h.Gametype == data.Gametype);
        e.RankInGamertagAndGametype = Rank(data, h => h.Gamertag == data.Gamertag && h.Gametype == data.Gametype);
        NewHighscoreFound(this, e);
      }
      Changed();
    }

    private bool Insert(Highscore data)
    {
      AddGameType(data.Gametype);
      List<Highscore> list = scores[data.Gametype];
      if (list.Exists(h => h.Date == data.Date && h.Gamertag == data.Gamertag && h.Score == data.Score &&
                           h.Statistic == data.Statistic && h.Note == data.Note))
        return false;
      list.Add(data);
      return true;
    }

    /// <summary>
    /// 1 for the best of the records the filter selects; a higher score ranks first, and of
    /// equal scores the earlier one.
    /// </summary>
    private int Rank(Highscore data, HighscoreFilter filter)
    {
      return 1 + QueryHighscores(filter).Count(h => h != data && Better(h, data));
    }

    private static bool Better(Highscore a, Highscore b)
    {
      return a.Score > b.Score || (a.Score == b.Score && a.Date < b.Date);
    }

    private void Changed()
    {
      if (HighscoresChanged != null)
        HighscoresChanged(this, EventArgs.Empty);
    }

    #endregion

    #region Queries

    public void KeepSomeHighscores(HighscoreFilter toKeep)
    {
      foreach (List<Highscore> list in scores.Values)
        list.RemoveAll(h => !toKeep(h));
      Changed();
    }

    public void ClearLoaded()
    {
      foreach (List<Highscore> list in scores.Values)
        list.Clear();
      Changed();
    }

    /// <summary>
    /// The records the filter selects, best first.
    /// </summary>
    public IEnumerable<Highscore> QueryHighscores(HighscoreFilter filter)
    {
      return scores.Values.SelectMany(list => list).Where(h => filter(h))
                   .OrderByDescending(h => h.Score).ThenBy(h => h.Date);
    }

    public Highscore[] QueryHighscores(string gamertag, string gametype, int? statistic, int? score, int nMax)
    {
      return QueryHighscores(Matching(gamertag, gametype, statistic, score)).Take(nMax).ToArray();
    }

    /// <summary>
    /// A gamer's progress: of the matching records, the newest of each note (each kept
    /// statistic), newest first.
    /// </summary>
    public Highscore[] QueryGamerProgress(string gamertag, string gametype, int? statistic, int? score, int nMax)
    {
      return QueryHighscores(Matching(gamertag, gametype, statistic, score))
               .GroupBy(h => h.Note).Select(g => g.OrderByDescending(h => h.Date).First())
               .OrderByDescending(h => h.Date).Take(nMax).ToArray();
    }

    private static HighscoreFilter Matching(string gamertag, string gametype, int? statistic, int? score)
    {
      return h => (gamertag  == null || h.Gamertag  == gamertag) &&
                  (gametype  == null || h.Gametype  == gametype) &&
                  (statistic == null || h.Statistic == statistic) &&
                  (score     == null || h.Score     == score);
    }

    #endregion

    #region Loading and saving

    /// <summary>
    /// Reads every record saved on the device and adds those not already held.
    /// </summary>
    public void StartLoading()
    {
      if (DeviceReady())
        device.BeginOpenContainer(ContainerName, Load, null);
    }

    public void StartSaving()
    {
      if (DeviceReady())
        device.BeginOpenContainer(ContainerName, Save, null);
    }

    /// <summary>
    /// With no device set, asks for one; a handler may set it at once.
    /// </summary>
    private bool DeviceReady()
    {
      if (device == null && StorageDeviceNeeded != null)
        StorageDeviceNeeded(this, EventArgs.Empty);
      if (device == null)
        return false;
      IsWorking = true;
      return true;
    }

    private void Load(IAsyncResult result)
    {
      using (StorageContainer container = device.EndOpenContainer(result))
      {
        if (container.FileExists(FileName))
        {
          using (BinaryReader reader = new BinaryReader(container.OpenFile(FileName, FileMode.Open)))
          {
            ReadMarshal marshal = new ReadMarshal(reader);
            for (int n = reader.ReadInt32(); n > 0; n--)
            {
              Highscore h = new Highscore();
              h.MarshalThrough(marshal);
              Insert(h);
            }
          }
        }
      }
      HasLoaded = true;
      IsWorking = false;
      Changed();
      if (LoadComplete != null)
        LoadComplete(this, EventArgs.Empty);
    }

    private void Save(IAsyncResult result)
    {
      using (StorageContainer container = device.EndOpenContainer(result))
      using (BinaryWriter writer = new BinaryWriter(container.CreateFile(FileName)))
      {
        Highscore[] all = QueryHighscores(h => true).ToArray();
        WriteMarshal marshal = new WriteMarshal(writer);
        writer.Write(all.Length);
        foreach (Highscore h in all)
          h.MarshalThrough(marshal);
      }
      IsWorking = false;
      if (SaveComplete != null)
        SaveComplete(this, EventArgs.Empty);
    }

    #endregion

    /// <summary>
    /// Nothing is held open between loads and saves.
    /// </summary>
    public void Dispose()
    {
    }
  }
}
