using Newtonsoft.Json;

namespace zaltanix.idlecats
{
    /// <summary>
    /// The player's progress in the current quest or a challenge, kept in the save: the quest's id,
    /// its type by name (serializedType, parsed again into type on load), the progress and the best
    /// progress before a prestige reset it.
    /// </summary>
    public class LocalQuestModel
    {
        /// <summary>What a quest counts; quest templates name it in goal_parameter[0].</summary>
        public enum eType
        {
            FARM_PLANTS,
            RESEARCH_AMOUNT,
            MONEY_SECOND,
            TOMATO_EVOLUTION,
            BIRD_CATCH_1,
            TRANSPORT_CAPACITY,
            FARM_TIER,
            EPIC_AMOUNT,
            LIFETIME_MONEY,
            UNLOCK_BANANA_FARM,
            BANANA_EVOLUTION,
            CASH_MONEY,
            INFINITY_SEEDS,
            COCONUT_EVOLUTION,
            UNLOCK_COCONUT_FARM,
            WATERMELON_EVOLUTION,
            UNLOCK_WATERMELON_FARM,
        }

        public string id;
        public string templateId;
        public string serializedType;
        [JsonIgnore] public eType type;
        public double progressValue;
        public double highestProgressValue;
        public int tier;
    }
}
