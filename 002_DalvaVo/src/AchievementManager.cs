using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace DalvaVo
{
    /// <summary>
    /// Counts the events of each AchievementType for the signed-in profile and unlocks the
    /// missions, ships, arenas and ranks those counts earn. The counts are the profile's
    /// XBLIGProgress (WorldRules.currentGamerProgress), kept in the storage device per gamertag.
    /// </summary>
    public class AchievementManager
    {
        public static AchievementManager _achievementManager;

        /// <summary>
        /// Raised once for each achievement an event unlocks.
        /// </summary>
        public event EventHandler<AchievementEventArg> AchievementUnlocked;

        private Dictionary<AchievementType, List<XBLIGAchievement>> achievements =
            new Dictionary<AchievementType, List<XBLIGAchievement>>();

        private XmlSerializer serializer = new XmlSerializer(typeof(XBLIGProgress));

        public AchievementManager()
        {
            _achievementManager = this;

            foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
                achievements[type] = new List<XBLIGAchievement>();

            // Each won mission opens the next one; the last of the 30 is reached after 29.
            for (int mission = 1; mission < 30; mission++)
                Add(AchievementType.Missions, mission, "Mission " + (mission + 1) + " Unlocked");

            // The first two ships and arenas are there from the start, as in the trial.
            for (int ship = 0; ship < WorldRules.ShipNames.Length; ship++)
                Add(AchievementType.Ships, Math.Max(ship - 1, 0) * 3, "New Ship: " + WorldRules.ShipNames[ship]);

            for (int arena = 0; arena < WorldRules.levelIconTextures.Length; arena++)
                Add(AchievementType.Arenas, Math.Max(arena - 1, 0) * 5, "Arena " + (arena + 1) + " Unlocked");

            for (int rank = 0; rank < 10; rank++)
                Add(AchievementType.Rank, rank * 3, "Promoted To Level " + rank);

            WorldRules.currentGamerProgress = new XBLIGProgress();
            Refresh();
        }

        private void Add(AchievementType type, int countToUnlock, string message)
        {
            achievements[type].Add(new XBLIGAchievement { countToUnlock = countToUnlock, Message = message });
        }

        /// <summary>
        /// The progress count kept for an achievement type.
        /// </summary>
        private int GetCount(AchievementType type)
        {
            XBLIGProgress progress = WorldRules.currentGamerProgress;

            switch (type)
            {
                case AchievementType.Arenas: return progress.arenas;
                case AchievementType.Ships: return progress.ships;
                case AchievementType.Kills: return progress.kills;
                case AchievementType.Missions: return progress.missions;
                case AchievementType.Die: return progress.deaths;
                case AchievementType.Start: return progress.starts;
                default: return progress.rank;
            }
        }

        /// <summary>
        /// Counts one more event of the type and tells of each achievement it unlocks.
        /// </summary>
        public void RegisterEvent(AchievementType type)
        {
            XBLIGProgress progress = WorldRules.currentGamerProgress;

            switch (type)
            {
                case AchievementType.Arenas: progress.arenas++; break;
                case AchievementType.Ships: progress.ships++; break;
                case AchievementType.Kills: progress.kills++; break;
                case AchievementType.Missions: progress.missions++; break;
                case AchievementType.Die: progress.deaths++; break;
                case AchievementType.Start: progress.starts++; break;
                case AchievementType.Rank: progress.rank++; break;
            }

            foreach (XBLIGAchievement achievement in achievements[type])
            {
                if (!achievement.isUnlocked && GetCount(type) >= achievement.countToUnlock)
                {
                    achievement.isUnlocked = true;

                    if (AchievementUnlocked != null)
                        AchievementUnlocked(this, new AchievementEventArg(achievement));
                }
            }
        }

        public int CountUnlockedItems(AchievementType type)
        {
            int count = 0;

            foreach (XBLIGAchievement achievement in achievements[type])
            {
                if (achievement.isUnlocked)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// The count at which the next locked achievement of the type unlocks; one past the last
        /// once all are unlocked.
        /// </summary>
        public int GetNextAchievementValue(AchievementType type)
        {
            int value = 0;

            foreach (XBLIGAchievement achievement in achievements[type])
            {
                if (!achievement.isUnlocked)
                    return achievement.countToUnlock;

                value = achievement.countToUnlock + 1;
            }

            return value;
        }

        /// <summary>
        /// Marks unlocked what the loaded counts have earned, without telling of it again.
        /// </summary>
        private void Refresh()
        {
            foreach (KeyValuePair<AchievementType, List<XBLIGAchievement>> entry in achievements)
            {
                foreach (XBLIGAchievement achievement in entry.Value)
                    achievement.isUnlocked = GetCount(entry.Key) >= achievement.countToUnlock;
            }
        }

        /// <summary>
        /// Reads the gamer's progress from the storage device; a gamer with none stored starts
        /// afresh. Without a gamer or a device the current progress stays.
        /// </summary>
        public void LoadAchievementValues(SignedInGamer gamer)
        {
            if (gamer == null || WorldRules.storageDevice == null)
                return;

            XBLIGProgress progress = new XBLIGProgress { gamertag = gamer.Gamertag };

            using (StorageContainer container = OpenContainer())
            {
                if (container.FileExists(gamer.Gamertag + ".xml"))
                {
                    using (Stream stream = container.OpenFile(gamer.Gamertag + ".xml", FileMode.Open))
                        progress = (XBLIGProgress)serializer.Deserialize(stream);
                }
            }

            WorldRules.currentGamerProgress = progress;
            Refresh();
        }

        public void SaveAchievementValues(SignedInGamer gamer)
        {
            if (gamer == null || WorldRules.storageDevice == null)
                return;

            WorldRules.currentGamerProgress.gamertag = gamer.Gamertag;

            using (StorageContainer container = OpenContainer())
            using (Stream stream = container.CreateFile(gamer.Gamertag + ".xml"))
                serializer.Serialize(stream, WorldRules.currentGamerProgress);
        }

        private StorageContainer OpenContainer()
        {
            IAsyncResult result = WorldRules.storageDevice.BeginOpenContainer("Achievements", null, null);
            result.AsyncWaitHandle.WaitOne();

            return WorldRules.storageDevice.EndOpenContainer(result);
        }
    }
}
