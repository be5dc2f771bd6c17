/*
 * Holds the game's static data as id-keyed sections plus a per-section crc map, filled by reading
 * JSON texts into it. A section present in a text arrives as a new dictionary that replaces the
 * held one whole, while sections the text leaves out keep their contents. Crc entries are written
 * into the existing map key by key. Getters read whichever dictionaries are current, so a lookup
 * after a load sees the new section. The local user id lives in PlayerPrefs, outside the JSON.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.resources;
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Game.Base.Model.Quests;

namespace zaltanix.corebase
{
    /// <summary>
    /// The static data by section, each keyed by id. A JSON text populated into it replaces each
    /// section it holds and keeps the others; its crc entries overwrite the old ones.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GameStaticModel<TInApp, TInGame, TResource, TCharacter, TLeveling, TItem, TBuilding, TInventory,
        TConfiguration, TGachaSpin, TBundle, TArena, TQuest, TQuestGroup> : IGameStaticModel
        where TInApp : InAppStaticModel
        where TInGame : InGameStaticModel
        where TResource : ResourceStaticModel
        where TCharacter : CharacterStaticModel
        where TLeveling : LevelingStaticModel
        where TItem : ItemStaticModel
        where TBuilding : BuildingStaticModel
        where TInventory : InventoryStaticModel
        where TConfiguration : ConfigurationStaticModel
        where TGachaSpin : GachaSpinStaticModel
        where TBundle : BundleModel
        where TArena : ArenaStaticModel
        where TQuest : QuestStaticModel
        where TQuestGroup : QuestGroupStaticModel
    {
        /// <summary>
        /// This is the PlayerPrefs key for the local user id; changing it loses the id stored under
        /// the old key.
        /// </summary>
        private const string LocalUserIdKey = "LocalUserId";

        /// <summary>
        /// Replace makes Json.NET build a new dictionary from the text and assign it. Entries
        /// missing from the text vanish from this section, and anyone holding the old dictionary
        /// keeps the old entries.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TInApp> inApps = new Dictionary<string, TInApp>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TInGame> inGames = new Dictionary<string, TInGame>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TResource> resources = new Dictionary<string, TResource>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TCharacter> characters = new Dictionary<string, TCharacter>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TLeveling> leveling = new Dictionary<string, TLeveling>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TItem> items = new Dictionary<string, TItem>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TBuilding> buildings = new Dictionary<string, TBuilding>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TInventory> inventories = new Dictionary<string, TInventory>();

        /// <summary>
        /// Read by GetConfiguration, which takes the first value; an empty section gives null.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TConfiguration> configuration = new Dictionary<string, TConfiguration>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TGachaSpin> gachaSpins = new Dictionary<string, TGachaSpin>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TBundle> bundles = new Dictionary<string, TBundle>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TArena> arenas = new Dictionary<string, TArena>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TQuest> quests = new Dictionary<string, TQuest>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TQuestGroup> questGroups = new Dictionary<string, TQuestGroup>();

        /// <summary>
        /// Keyed by template id, as GetChest reads it.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, ChestStaticModel> chests = new Dictionary<string, ChestStaticModel>();

        /// <summary>Section name to crc.</summary>
        [JsonProperty]
        public Dictionary<string, string> crc = new Dictionary<string, string>();

        /// <summary>
        /// Read from and written to PlayerPrefs on every access. It has no JsonProperty, so texts
        /// neither fill nor save it, and Clear leaves it in place.
        /// </summary>
        public string LocalUserId
        {
            get => PlayerPrefs.GetString(LocalUserIdKey, string.Empty);
            set => PlayerPrefs.SetString(LocalUserIdKey, value);
        }

        /// <summary>
        /// A key view taken before a load keeps showing the replaced dictionary, so read the
        /// property again after loading.
        /// </summary>
        public IEnumerable<string> InApps => inApps.Keys;

        /// <summary>
        /// Gives null for an unknown id; a null id throws from the dictionary lookup.
        /// </summary>
        public InAppStaticModel GetInApp(string id) => inApps.GetValueOrDefault(id);

        public IEnumerable<string> InGames => inGames.Keys;

        public InGameStaticModel GetInGame(string id) => inGames.GetValueOrDefault(id);

        public IEnumerable<string> Resources => resources.Keys;

        public ResourceStaticModel GetResource(string id) => resources.GetValueOrDefault(id);

        public CharacterStaticModel GetCharacter(string id) => characters.GetValueOrDefault(id);

        public ItemStaticModel GetItem(string id) => items.GetValueOrDefault(id);

        public IEnumerable<string> Buildings => buildings.Keys;

        public BuildingStaticModel GetBuilding(string id) => buildings.GetValueOrDefault(id);

        public InventoryStaticModel GetInventory(string id) => inventories.GetValueOrDefault(id);

        /// <summary>The configuration section holds a single entry.</summary>
        public ConfigurationStaticModel GetConfiguration() => configuration.Values.FirstOrDefault();

        public IEnumerable<string> Bundles => bundles.Keys;

        public BundleModel GetBundleModel(string id) => bundles.GetValueOrDefault(id);

        public IEnumerable<string> Arenas => arenas.Keys;

        public ArenaStaticModel GetArena(string id) => arenas.GetValueOrDefault(id);

        public QuestStaticModel GetQuest(string id) => quests.GetValueOrDefault(id);

        public void SetQuest(string id, QuestStaticModel model)
        {
            // The model must be a TQuest, or the cast throws InvalidCastException. The entry under
            // the id is replaced.
            quests[id] = (TQuest)model;
        }

        public QuestGroupStaticModel GetQuestGroup(string id) => questGroups.GetValueOrDefault(id);

        public void SetQuestGroup(string id, QuestGroupStaticModel model)
        {
            // The same rule applies with TQuestGroup.
            questGroups[id] = (TQuestGroup)model;
        }

        /// <summary>
        /// Looks chests up by template id and gives null when that template is not loaded.
        /// </summary>
        public ChestStaticModel GetChest(string templateId) => chests.GetValueOrDefault(templateId);

        public void SetCrc(string section, string crc)
        {
            // Overwrites the crc stored for the section, adding it if the section is new.
            this.crc[section] = crc;
        }

        /// <summary>
        /// Returns a copy, so callers may change it without touching the stored crcs.
        /// </summary>
        public Dictionary<string, string> GetCrcs() => new Dictionary<string, string>(crc);

        public void Clear()
        {
            // Every section and the crc map are emptied in place. The dictionaries stay the same
            // instances until the next text replaces them.
            inApps.Clear();
            inGames.Clear();
            resources.Clear();
            characters.Clear();
            leveling.Clear();
            items.Clear();
            buildings.Clear();
            inventories.Clear();
            configuration.Clear();
            gachaSpins.Clear();
            bundles.Clear();
            arenas.Clear();
            quests.Clear();
            questGroups.Clear();
            chests.Clear();
            // With the crc map emptied, no section has a recorded crc after Clear.
            crc.Clear();
        }
    }
}
