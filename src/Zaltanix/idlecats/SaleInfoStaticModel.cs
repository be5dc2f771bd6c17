using Newtonsoft.Json;

namespace zaltanix.idlecats
{
    /// <summary>
    /// A sale of the idle game, by its id: the in-app it sells, and what its popup shows (its colour,
    /// the "x times" value, the pro licence, the premium research cards and the boosters it holds,
    /// with card_amounts giving the amount of each card and then of each booster).
    /// </summary>
    public class SaleInfoStaticModel
    {
        [JsonProperty] public string id;
        [JsonProperty] public string in_app;
        [JsonProperty] public string sale_description;
        [JsonProperty] public int popup_color;
        [JsonProperty] public float x_value;
        [JsonProperty] public bool has_pro_license;
        [JsonProperty] public string[] card_ids;
        [JsonProperty] public int[] card_amounts;
        [JsonProperty] public string[] boost_ids;
    }
}
