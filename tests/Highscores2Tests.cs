/*
 * Tests for the high-score store, its binary record layout, score sharing over the network, the
 * hash set and the unlock codes. Storage.Instance is one shared object. Each storage test calls
 * Fresh first so that it starts with no records. Handlers are attached only around the step under
 * test and removed before the asserts run, so they don't catch events from later tests. The save
 * test points StorageDevice at a temporary folder, and the sharing test runs XnaNetwork against a
 * Game made just for that test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalvaVo;
using Highscores2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Storage and XnaNetwork are singletons, so their tests share one class and run in turn.
    /// </summary>
    public class Highscores2Tests
    {
        /// <summary>
        /// Fixed base date; the days argument of Score moves a record before or after it, which
        /// sets which of two equal scores is older.
        /// </summary>
        static readonly DateTime Day = new DateTime(2011, 5, 1);

        /// <summary>
        /// Builds a record dated Day plus days, with statistic 1 and note "ScoreL" unless the
        /// caller gives others, so most tests only set gamertag, gametype and score.
        /// </summary>
        static Highscore Score(string tag, string type, int score, int days = 0, int statistic = 1, string note = "ScoreL")
        {
            return new Highscore(Day.AddDays(days), tag, type, score, statistic, note);
        }

        /// <summary>
        /// Empties the shared store's loaded records and hands it back; without this, records added
        /// by an earlier test would change ranks and query results.
        /// </summary>
        static Storage Fresh()
        {
            Storage.Instance.ClearLoaded();
            return Storage.Instance;
        }

        [Fact]
        public void AddHighscoreRanksTheRecordByGamertagGametypeAndBoth()
        {
            Storage storage = Fresh();
            storage.AddHighscore(Score("Ann", "CTF", 100), false);
            storage.AddHighscore(Score("Bob", "CTF", 300), false);
            storage.AddHighscore(Score("Ann", "CO-OP", 200), false);
            // Bob's second CTF record is 150, dated a day before the others, so it is the older of
            // the two 150s in CTF.
            storage.AddHighscore(Score("Bob", "CTF", 150, days: -1), false);
            HighscoreEventArgs found = null;
            int changes = 0;
            HighscoreEventHandler onFound = (s, e) => found = e;
            EventHandler onChanged = (s, e) => changes++;
            // The handlers are attached only after the setup adds, so found and changes reflect
            // the last add alone.
            storage.NewHighscoreFound += onFound;
            storage.HighscoresChanged += onChanged;

            // 150 ties Bob's earlier 150, which ranks first.
            storage.AddHighscore(Score("Ann", "CTF", 150), true);

            // Detached before the asserts, because the store outlives this test and would keep
            // calling these lambdas.
            storage.NewHighscoreFound -= onFound;
            storage.HighscoresChanged -= onChanged;
            // Traced ranks: Ann holds 200, 150, 100, so the new 150 is 2nd for her; CTF holds 300,
            // Bob's older 150, then Ann's 150, so 3rd; Ann in CTF holds 150, 100, so 1st. The true
            // flag comes back as FromNetwork, and HighscoresChanged is raised once.
            Assert.True(found.FromNetwork);
            Assert.Equal(2, found.RankInGamertag);
            Assert.Equal(3, found.RankInGametype);
            Assert.Equal(1, found.RankInGamertagAndGametype);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void ARecordAlreadyHeldIsNotAddedAgain()
        {
            Storage storage = Fresh();
            storage.AddHighscore(Score("Ann", "CTF", 100), false);
            bool found = false;
            HighscoreEventHandler onFound = (s, e) => found = true;
            storage.NewHighscoreFound += onFound;

            // Same date, gamertag, gametype, score, statistic and note as the stored record, so no
            // event is raised and the store still holds one record.
            storage.AddHighscore(Score("Ann", "CTF", 100), true);

            storage.NewHighscoreFound -= onFound;
            Assert.False(found);
            Assert.Single(storage.QueryHighscores(null, null, null, null, 10));
        }

        [Fact]
        public void QueriesTreatNullAsUnconstrainedAndReturnAtMostNMaxBestFirst()
        {
            Storage storage = Fresh();
            storage.AddHighscore(Score("Ann", "CTF", 100, statistic: 2), false);
            storage.AddHighscore(Score("Bob", "CTF", 300), false);
            storage.AddHighscore(Score("Ann", "CO-OP", 200), false);
            storage.AddHighscore(Score("Cid", "CTF", 50), false);

            // With every filter null, all four records are ranked best first and cut to the three
            // best; the CTF and Ann queries keep their own order 300, 100, 50 and 200, 100.
            Assert.Equal(new[] { 300, 200, 100 }, storage.QueryHighscores(null, null, null, null, 3).Select(h => h.Score));
            Assert.Equal(new[] { 300, 100, 50 }, storage.QueryHighscores(null, "CTF", null, null, 10).Select(h => h.Score));
            Assert.Equal(new[] { 200, 100 }, storage.QueryHighscores("Ann", null, null, null, 10).Select(h => h.Score));
            // The third argument matches the statistic, and only the 100 record was given
            // statistic 2; the fourth matches the score, so 50 finds only Cid's record.
            Assert.Equal(new[] { 100 }, storage.QueryHighscores(null, null, 2, null, 10).Select(h => h.Score));
            Assert.Equal(new[] { 50 }, storage.QueryHighscores(null, null, null, 50, 10).Select(h => h.Score));
        }

        [Fact]
        public void GamerProgressGivesTheNewestRecordOfEachNote()
        {
            Storage storage = Fresh();
            storage.AddHighscore(Score("Ann", "CO-OP", 3, days: 0, statistic: -1, note: "Missions"), false);
            storage.AddHighscore(Score("Ann", "CO-OP", 5, days: 2, statistic: -1, note: "Missions"), false);
            storage.AddHighscore(Score("Ann", "CO-OP", 40, days: 1, statistic: -1, note: "Kills"), false);
            storage.AddHighscore(Score("Bob", "CO-OP", 9, days: 3, statistic: -1, note: "Missions"), false);

            // Asks for Ann's progress records with the other filters open and room for 20.
            Highscore[] progress = storage.QueryGamerProgress("Ann", null, null, null, 20);

            // Of Ann's two Missions records only the later 5 (day 2) comes back, next to her Kills
            // 40 (day 1); Bob's newer Missions record is left out because the gamertag is Ann. The
            // Missions record comes before Kills, which is also newest first by date.
            Assert.Equal(new[] { "Missions", "Kills" }, progress.Select(h => h.Note));
            Assert.Equal(new[] { 5, 40 }, progress.Select(h => h.Score));
        }

        [Fact]
        public void FiltersSelectWhatIsQueriedAndWhatIsKept()
        {
            Storage storage = Fresh();
            storage.AddHighscore(Score("Ann", "CTF", 100), false);
            storage.AddHighscore(Score("Bob", "CTF", 300), false);
            storage.AddHighscore(Score("Cid", "CO-OP", 200), false);

            // The predicate query returns CTF records best first: Bob's 300, then Ann's 100.
            Assert.Equal(new[] { "Bob", "Ann" }, storage.QueryHighscores(h => h.Gametype == "CTF").Select(h => h.Gamertag));
            // Records failing the predicate are dropped from the store, so Ann's 100 goes and
            // Bob's 300 and Cid's 200 stay, again best first.
            storage.KeepSomeHighscores(h => h.Score >= 200);
            Assert.Equal(new[] { "Bob", "Cid" }, storage.QueryHighscores(h => true).Select(h => h.Gamertag));
        }

        [Fact]
        public void SavedRecordsLoadBackFromTheContainer()
        {
            // A unique temporary root for this run, so the container file written here can't
            // collide with another and is deleted in the finally block.
            string root = Path.Combine(Path.GetTempPath(), "highscores2-" + Guid.NewGuid());
            string oldRoot = StorageDevice.RootDirectory;
            StorageDevice.RootDirectory = root;
            try
            {
                Storage storage = Fresh();
                bool deviceNeeded = false;
                // The store raises StorageDeviceNeeded when it has no device; this handler notes
                // that and supplies one, which lets the save go on.
                EventHandler onNeeded = (s, e) => { deviceNeeded = true; storage.SetDevice(new StorageDevice()); };
                // Clearing the device makes the coming save ask for one through
                // StorageDeviceNeeded.
                storage.SetDevice(null);
                storage.StorageDeviceNeeded += onNeeded;
                storage.AddHighscore(new Highscore(Day, "Ann", "CTF", 120, 3, "ScoreS"), false);
                storage.AddHighscore(Score("Bob", "CO-OP", 80), false);
                int saved = 0, loaded = 0;
                EventHandler onSaved = (s, e) => saved++;
                EventHandler onLoaded = (s, e) => loaded++;
                storage.SaveComplete += onSaved;
                storage.LoadComplete += onLoaded;

                // The asserts below show that the save and the load have each finished, with one
                // completion event, by the time these calls return. ClearLoaded between them makes
                // the two records that come back be the ones read from the file.
                storage.StartSaving();
                storage.ClearLoaded();
                storage.StartLoading();

                storage.StorageDeviceNeeded -= onNeeded;
                storage.SaveComplete -= onSaved;
                storage.LoadComplete -= onLoaded;
                Assert.True(deviceNeeded);
                Assert.Equal(1, saved);
                Assert.Equal(1, loaded);
                Assert.True(storage.HasLoaded);
                Assert.False(storage.IsWorking);
                Highscore[] back = storage.QueryHighscores(null, null, null, null, 10);
                Assert.Equal(2, back.Length);
                // back[0] is Ann's 120 because results come best first; every field, including
                // statistic 3 and note "ScoreS", survives the round trip.
                Assert.Equal(new object[] { Day, "Ann", "CTF", 120, 3, "ScoreS" },
                    new object[] { back[0].Date, back[0].Gamertag, back[0].Gametype, back[0].Score, back[0].Statistic, back[0].Note });
                // The file sits at root, then the container name, then the file name.
                Assert.True(File.Exists(Path.Combine(root, Storage.ContainerName, Storage.FileName)));
            }
            finally
            {
                // Restored before the folder is deleted, so later tests don't write into a folder
                // that no longer exists.
                StorageDevice.RootDirectory = oldRoot;
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void MarshalsWriteTheFieldsInMarshalThroughOrder()
        {
            Highscore h = new Highscore(Day, "Ann", "CTF", 120, -1, "Kills");
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            // Writing through WriteMarshal puts the fields on the stream in the order
            // MarshalThrough visits them.
            h.MarshalThrough(new WriteMarshal(writer));

            MemoryStream expected = new MemoryStream();
            BinaryWriter layout = new BinaryWriter(expected);
            // The expected bytes: the date as its Int64 ticks, strings in BinaryWriter's
            // length-prefixed form, then score and statistic as Int32, ending with the note.
            layout.Write(Day.Ticks);
            layout.Write("Ann");
            layout.Write("CTF");
            layout.Write(120);
            layout.Write(-1);
            layout.Write("Kills");
            Assert.Equal(expected.ToArray(), stream.ToArray());

            // Rewound so that the same MarshalThrough, given a ReadMarshal, reads back the bytes
            // just written into an empty record.
            stream.Position = 0;
            Highscore back = new Highscore();
            back.MarshalThrough(new ReadMarshal(new BinaryReader(stream)));
            Assert.Equal(new object[] { Day, "Ann", "CTF", 120, -1, "Kills" },
                new object[] { back.Date, back.Gamertag, back.Gametype, back.Score, back.Statistic, back.Note });
        }

        [Fact]
        public void SharingSendsStoredRecordsAndStoresThoseReceivedAsFromTheNetwork()
        {
            Storage storage = Fresh();
            storage.AddHighscore(Score("Ann", "CTF", 100), false);
            // Signs in one gamer, which the network start needs before it can share.
            Guide.ShowSignIn(1, false);
            List<HighscoreEventArgs> found = new List<HighscoreEventArgs>();
            HighscoreEventHandler onFound = (s, e) => found.Add(e);
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));
            using (Game game = new Game())
            {
                XnaNetwork network = XnaNetwork.Instance;
                network.Start(game);
                // Two frames let the session form and the stored record be sent.
                network.Update(frame);
                network.Update(frame);
                // The record sent to the joining gamer is on its way; without it held here, it
                // comes back as new.
                storage.ClearLoaded();
                storage.NewHighscoreFound += onFound;
                network.Update(frame);
                storage.NewHighscoreFound -= onFound;
                // After receiving, the countdown is back at its full SharingSeconds.
                Assert.Equal(XnaNetwork.SharingSeconds, network.SecondsLeft);

                network.StopSharingScores();
                // Stopping sets SecondsLeft to -1.
                Assert.Equal(-1, network.SecondsLeft);
            }
            // Exactly one record arrived, marked FromNetwork and matching Ann's CTF 100 that was
            // sent.
            HighscoreEventArgs received = Assert.Single(found);
            Assert.True(received.FromNetwork);
            Assert.Equal(new object[] { "Ann", "CTF", 100 }, new object[] { received.Score.Gamertag, received.Score.Gametype, received.Score.Score });
        }

        [Fact]
        public void HashSetHoldsEachObjectOnce()
        {
            // Capacity 4, a power of two as the set requires.
            Highscores2.HashSet<string> set = new Highscores2.HashSet<string>(4);
            // b has the same text as a but is a separate string object, so a set that tells
            // objects apart by identity treats it as new.
            string a = "a", b = new string('a', 1), c = "c";

            Assert.True(set.Add(a));
            // Adding the same object again returns false and leaves the set unchanged.
            Assert.False(set.Add(a));
            Assert.True(set.Add(b));
            Assert.True(set.Add(c));
            Assert.True(set.Member(b));
            Assert.False(set.Member("d"));
            // Count() comes from LINQ enumerating the set, so it checks the set yields its three
            // distinct objects.
            Assert.Equal(3, set.Count());

            set.Clear();
            Assert.False(set.Member(a));
            // After Clear nothing is a member and enumeration yields nothing.
            Assert.Empty(set);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(6)]
        public void HashSetCapacityMustBeAPowerOfTwo(int capacity)
        {
            // 0 and 6 are both rejected with ArgumentException; 6 lies between the powers 4 and 8.
            Assert.Throws<ArgumentException>(() => new Highscores2.HashSet<string>(capacity));
        }

        [Fact]
        public void UnlockCodeIsTheMd5OfUserSecretDeveloperSecretAndGamertag()
        {
            UnlockCodeProvider provider = new UnlockCodeProvider("b", "c");

            // The code is compared as uppercase hexadecimal of the hash.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", provider.ComputeCode("a"));
        }

        [Theory]
        [InlineData("a", "900150983cd24fb0d6963f7d28e17f72", true)]
        [InlineData("x", "900150983CD24FB0D6963F7D28E17F72", false)]
        [InlineData(null, "900150983CD24FB0D6963F7D28E17F72", false)]
        [InlineData("a", null, false)]
        public void ValidateChecksTheCodeIgnoringCase(string userSecret, string code, bool valid)
        {
            // Only the matching user secret with the right code passes, and the code may be given
            // in lowercase; a different secret, a null secret or a null code each give false.
            Assert.Equal(valid, new UnlockCodeProvider("b", "c").Validate(userSecret, code));
        }
    }
}
