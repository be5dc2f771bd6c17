using Newtonsoft.Json;

namespace zaltanix.idlecats
{
    /// <summary>
    /// A booster's definition: it runs for duration seconds once used, and its bonus is what it
    /// multiplies (the earnings for the bolts, the planting of the cats for the ultra cat, the birds
    /// for many birds); the time machine pays duration seconds of earnings at once. Items of the
    /// player whose template id is the booster's id are the boosters owned.
    /// </summary>
    public class BoosterStaticModel
    {
        /// <summary>In the order of MainMenu's booster bonus widgets: widget k shows booster k.</summary>
        public enum eBoosterId
        {
            BOLT_2,
            BOLT_4,
            BOLT_50,
            ULTRA_CAT,
            MANY_BIRD,
            TIME_MACHINE,
        }

        [JsonProperty] public eBoosterId id;
        [JsonProperty] public string icon;
        [JsonProperty] public float bonus;
        [JsonProperty] public int duration;
        [JsonProperty] public string fx;
    }
}
