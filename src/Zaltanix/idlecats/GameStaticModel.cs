using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace zaltanix.idlecats
{
    /// <summary>
    /// The idle game's static data: the template's sections, and the farms, researches (the farms'
    /// and the premium ones), research tiers, boosters, birds, the game's config, and the sales'
    /// infos and tiers. The getters give null for an unknown id.
    /// </summary>
    public class GameStaticModel : Zaltanix.Game.GameStaticModel
    {
        /// <summary>The resource that premium researches and boosters are paid with.</summary>
        public const string PREMIUM_RESOURCE_ID = "gems";

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, FarmStaticModel> farms = new Dictionary<string, FarmStaticModel>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, ResearchStaticModel> researches = new Dictionary<string, ResearchStaticModel>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, ResearchStaticModel> premiumResearches = new Dictionary<string, ResearchStaticModel>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, ResearchTierStaticModel> researchTiers = new Dictionary<string, ResearchTierStaticModel>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, BoosterStaticModel> boosters = new Dictionary<string, BoosterStaticModel>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, DroneStaticModel> drones = new Dictionary<string, DroneStaticModel>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, GameConfigStaticModel> gameConfig = new Dictionary<string, GameConfigStaticModel>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, SaleInfoStaticModel> saleInfos = new Dictionary<string, SaleInfoStaticModel>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, SaleTierStaticModel> saleTiers = new Dictionary<string, SaleTierStaticModel>();

        /// <summary>The farm whose type index is given.</summary>
        public FarmStaticModel GetFarmByTypeIndex(int typeIndex) => farms.Values.FirstOrDefault(farm => farm.type_index == typeIndex);

        public IEnumerable<string> Researches => researches.Keys;

        public ResearchStaticModel GetResearch(string id) => researches.GetValueOrDefault(id);

        public IEnumerable<string> PremiumResearches => premiumResearches.Keys;

        public ResearchStaticModel GetPremiumResearch(string id) => premiumResearches.GetValueOrDefault(id);

        public BoosterStaticModel GetBooster(string id) => boosters.GetValueOrDefault(id);

        public DroneStaticModel GetDrone(string id) => drones.GetValueOrDefault(id);

        /// <summary>The game config section holds a single entry.</summary>
        public GameConfigStaticModel GetGameConfig() => gameConfig.Values.FirstOrDefault();

        public SaleInfoStaticModel GetSaleInfo(string id) => saleInfos.GetValueOrDefault(id);

        /// <summary>The sale of that id: its in-app and description, with its info.</summary>
        public SaleInfoStaticModel GetSale(string id) => saleInfos.GetValueOrDefault(id);

        public SaleTierStaticModel GetSaleTier(string id) => saleTiers.GetValueOrDefault(id);

        public string GetPremiumResourceId() => PREMIUM_RESOURCE_ID;

        /// <summary>The in-app of a store product, or null.</summary>
        public zaltanix.corebase.InAppStaticModel GetInAppBySku(string sku) => inApps.Values.FirstOrDefault(inApp => inApp.sku == sku);
    }
}
