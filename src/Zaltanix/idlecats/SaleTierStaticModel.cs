using Newtonsoft.Json;

namespace zaltanix.idlecats
{
    /// <summary>A rotation of sales: the local daily sale takes them one a day, in this order.</summary>
    public class SaleTierStaticModel
    {
        [JsonProperty] public string id;
        [JsonProperty] public string[] sales;
    }
}
