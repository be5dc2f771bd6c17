using Newtonsoft.Json;

namespace zaltanix.idlecats
{
    /// <summary>
    /// A research's definition: what it raises (type), its bonus at each level (values, the last
    /// entry for higher levels; level 0 gives values[0]), and its price for the next level
    /// (prices by farm type index, times price_increase for each level already bought). A premium
    /// research is paid in the premium resource, or is an in-app.
    /// </summary>
    public class ResearchStaticModel
    {
        /// <summary>What a research raises; each type is one value of a farm or of the game.</summary>
        public enum eResearchType
        {
            NONE,
            FRUITS_MULT,
            FRUIT_VALUE_MULT,
            FRUIT_VALUE_MULT_IT,
            MAX_PLANTS_MULT,
            PLANTS_PER_MIN,
            PLANTS_PER_MIN_MULT,
            PLANTS_PER_MIN_NOT_PLAYING_MULT,
            TAP_VALUE_MULT_INCREASE,
            MAX_TAP_VALUE_MULT_INCREASE,
            RESISTANCE_REGEN_MULT,
            MAX_RESISTANCE_INCREASE,
            VEHICLE_CAPACITY_MULT,
            MAX_VEHICLES_INCREASE,
            BUILDING_COST_MULT,
            VEHICLE_COST_MULT,
            RESEARCH_COST_MULT,
            HOLD_PLANTS,
            MULTI_FARM_TAP,
            CROW_REWARD_BONUS,
            VIDEO_POWER_UP_TIME,
            MAX_VIDEO_POWER_UP_TIME,
            SILO_DURATION,
        }

        [JsonProperty] public string id;
        [JsonProperty] public eResearchType type;
        /// <summary>The research tier that a farm unlocks with its research levels; -1 for a manager.</summary>
        [JsonProperty] public int tier;
        [JsonProperty] public int max_level;
        [JsonProperty] public string icon;
        [JsonProperty] public bool show_in_menu;
        [JsonProperty] public bool is_in_app;
        [JsonProperty] public string in_app;
        [JsonProperty] public float[] values;
        [JsonProperty] public double[] prices;
        [JsonProperty] public double price_increase;
    }
}
