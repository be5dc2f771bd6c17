using Newtonsoft.Json;

namespace zaltanix.idlecats
{
    /// <summary>A research tier: its number, and the research levels a farm needs before its researches unlock.</summary>
    public class ResearchTierStaticModel
    {
        [JsonProperty] public int id;
        [JsonProperty] public int required_researches;
    }
}
