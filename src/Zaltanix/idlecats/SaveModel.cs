using System.Collections.Generic;

namespace zaltanix.idlecats
{
    /// <summary>
    /// The saved game, kept on the device and on the server: the money and silos, the seeds, the
    /// video power-up and boosters, the tutorials' progress, the quest and challenges, and each farm
    /// by type index (farm i is the farm of type index i). timestamp is the server time of the
    /// save; a negative one has nothing to pay for the time away.
    /// </summary>
    public class SaveModel
    {
        /// <summary>A farm as saved.</summary>
        public class FarmSaveModel
        {
            public int level;
            public double plants;
            public int[] cropLevels = new int[0];
            public int[] vehicleLevels = new int[0];
            public int fruitLevelDiscovered;
            public Dictionary<string, int> researchLevels = new Dictionary<string, int>();
        }

        public const int STARTER_PLANTS = 10;

        public double money;
        public int silos;
        public double infinitySeeds;
        public double totalMoneyEarned;
        public int finishVideoPowerUpTimestamp;
        public bool videoPrizeToCollect;
        public int timestamp;
        public Dictionary<string, int> tutorialProgress = new Dictionary<string, int>();
        public LocalQuestModel currentQuest;
        public Dictionary<BoosterStaticModel.eBoosterId, int> boosterEndTimestamps = new Dictionary<BoosterStaticModel.eBoosterId, int>();
        public Dictionary<int, LocalQuestModel> currentLocalChallenges = new Dictionary<int, LocalQuestModel>();
        public FarmSaveModel[] farms = new FarmSaveModel[0];

        /// <summary>A new player's game: the first farm with one crop and one vehicle, a few plants, one silo and no time away.</summary>
        public static SaveModel CreateStarterSave()
        {
            return new SaveModel
            {
                silos = 1,
                timestamp = -1,
                farms = new[]
                {
                    new FarmSaveModel
                    {
                        plants = STARTER_PLANTS,
                        cropLevels = new[] { 0 },
                        vehicleLevels = new[] { 0 },
                    },
                },
            };
        }
    }
}
