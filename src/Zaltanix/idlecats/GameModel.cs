using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Quests;

namespace zaltanix.idlecats
{
    /// <summary>
    /// The running game: what the save holds, the quest and challenge objects, the premium
    /// researches, and what the researches and the simulation work out (the earnings a second, the
    /// plants a hold adds, the bird and video bonuses).
    /// </summary>
    public class GameModel
    {
        public double currentMoney;
        /// <summary>The money earned since the last prestige.</summary>
        public double totalMoneyEarned;
        public double infinitySeeds;
        public SilosModel silos;
        /// <summary>The server time of the last save.</summary>
        public int timestamp;
        public Dictionary<string, int> tutorialProgress = new Dictionary<string, int>();

        public Quest currentQuest;
        public Quest currentChallenge;
        public LocalQuestModel currentLocalQuest;
        public LocalQuestModel currentLocalChallenge;
        /// <summary>The challenges taken, by quest group id.</summary>
        public Dictionary<int, LocalQuestModel> currentLocalChallenges = new Dictionary<int, LocalQuestModel>();

        public List<ResearchModel> premiumResearches = new List<ResearchModel>();

        public int finishVideoPowerUpTimestamp;
        public bool videoPrizeToCollect;
        public Dictionary<BoosterStaticModel.eBoosterId, int> boosterEndTimestamps = new Dictionary<BoosterStaticModel.eBoosterId, int>();

        public int videoPowerUpTimeIncrease;
        public int maxVideoPowerUpTimeIncrease;
        public float siloDurationIncrease;

        /// <summary>The money the farms earn a second, as FarmSystem last worked it out.</summary>
        public double moneyEarnings;
        /// <summary>The plants a second that holding a finger on a crop adds; 0 turns holding off.</summary>
        public int holdPlants;
        public bool multiFarmTap;
        public float crowRewardBonusMultiplier;

        /// <summary>Money earned: it counts in the money earned since the last prestige too.</summary>
        public void AddMoney(double money)
        {
            currentMoney += money;
            totalMoneyEarned += money;
        }

        /// <summary>When a booster ends; 0 for one never used.</summary>
        public int GetBoosterEndTimestamp(BoosterStaticModel.eBoosterId id)
        {
            return boosterEndTimestamps != null && boosterEndTimestamps.TryGetValue(id, out int end) ? end : 0;
        }

        /// <summary>The premium research of that template, or null.</summary>
        public ResearchModel GetResearchByTemplateId(string templateId)
        {
            return premiumResearches.Find(research => research.templateId == templateId);
        }

        public int GetTutorialProgress(string progressId)
        {
            return tutorialProgress != null && tutorialProgress.TryGetValue(progressId, out int progress) ? progress : 0;
        }

        public void SetTutorialProgress(string progressId, int progress)
        {
            if (tutorialProgress == null)
            {
                tutorialProgress = new Dictionary<string, int>();
            }
            tutorialProgress[progressId] = progress;
        }
    }
}
