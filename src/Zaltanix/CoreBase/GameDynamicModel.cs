/*
 * Holds a player's server data as sixteen id-keyed sections plus the main character's id, and
 * merges JSON texts into them without replacing objects callers already hold. For each section a
 * text carries, Json.NET builds a fresh dictionary and hands it to the property setter, which
 * merges it entry by entry. Sections the text leaves out are untouched. After the text is read,
 * the removed map deletes the ids it names. Typed getters serve the read-only interface, and Set
 * and Remove methods let game code change entries between merges.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.coreserver.friends;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Model.Statistics;

namespace zaltanix.corebase
{
    /// <summary>
    /// A player's data by section, each keyed by id. A JSON text populated into it merges: an entry
    /// already held is populated in place (callers keep references to it), a new one is added and
    /// the ones the text leaves out stay. Its "removed" object (section name to ids) names the
    /// entries to remove once the rest is merged.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GameDynamicModel<TPlayer, TCharacter, TItem, TBuilding, TInventory, TProgress, TQuest,
        TQuestGroup, TStatistics, TInBox, TSale, TIncrementalSale, TFriend, TSuggestedFriends> : IGameDynamicModel
        where TPlayer : PlayerDynamicModel
        where TCharacter : CharacterDynamicModel
        where TItem : ItemDynamicModel
        where TBuilding : BuildingDynamicModel
        where TInventory : InventoryDynamicModel
        where TProgress : ProgressDynamicModel
        where TQuest : QuestDynamicModel
        where TQuestGroup : QuestGroupDynamicModel
        where TStatistics : StatisticsDynamicModel
        where TInBox : InBoxModel
        where TSale : SaleDynamicModel
        where TIncrementalSale : IncrementalSaleDynamicModel
        where TFriend : FriendModel
        where TSuggestedFriends : SuggestedFriendsModel
    {
        /// <summary>
        /// Used when re-serializing an incoming entry, so its null fields are left out and cannot
        /// overwrite held values.
        /// </summary>
        private static readonly JsonSerializerSettings IgnoreNulls = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };

        /// <summary>
        /// The sections are readonly and never replaced, so references callers keep to them stay
        /// valid across merges; only their contents change.
        /// </summary>
        private readonly Dictionary<string, TPlayer> _players = new Dictionary<string, TPlayer>();
        private readonly Dictionary<string, TCharacter> _characters = new Dictionary<string, TCharacter>();
        private readonly Dictionary<string, TItem> _items = new Dictionary<string, TItem>();
        private readonly Dictionary<string, TBuilding> _buildings = new Dictionary<string, TBuilding>();
        private readonly Dictionary<string, TInventory> _inventories = new Dictionary<string, TInventory>();
        private readonly Dictionary<string, TProgress> _progress = new Dictionary<string, TProgress>();
        private readonly Dictionary<string, TQuest> _quests = new Dictionary<string, TQuest>();
        private readonly Dictionary<string, TQuestGroup> _questsGroups = new Dictionary<string, TQuestGroup>();
        private readonly Dictionary<string, TStatistics> _statistics = new Dictionary<string, TStatistics>();
        private readonly Dictionary<string, TInBox> _inbox = new Dictionary<string, TInBox>();
        private readonly Dictionary<string, TSale> _sales = new Dictionary<string, TSale>();
        private readonly Dictionary<string, TIncrementalSale> _incrementalSales = new Dictionary<string, TIncrementalSale>();
        private readonly Dictionary<string, TFriend> _friends = new Dictionary<string, TFriend>();
        private readonly Dictionary<string, TSuggestedFriends> _suggestedFriends = new Dictionary<string, TSuggestedFriends>();
        /// <summary>
        /// Player chests and free chests share the chest model but are separate sections, so one id
        /// may appear in both.
        /// </summary>
        private readonly Dictionary<string, ChestDynamicModel> _playerChests = new Dictionary<string, ChestDynamicModel>();
        private readonly Dictionary<string, ChestDynamicModel> _freeChests = new Dictionary<string, ChestDynamicModel>();

        /// <summary>The id of the main character, one of the characters.</summary>
        [JsonProperty]
        public string mainCharacter;

        /// <summary>
        /// Maps a section name to the ids to delete. The text fills it, it is applied after
        /// deserialization, and then it is reset. A null for it in the text is ignored, leaving it
        /// null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        private Dictionary<string, string[]> removed;

        /// <summary>
        /// Replace makes Json.NET build a new dictionary from the text and pass it to the setter,
        /// which merges it, instead of filling the held one directly. Serializing reads the getter,
        /// so every held entry is written.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TPlayer> players { get => _players; set => Merge(_players, value); }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TCharacter> characters { get => _characters; set => Merge(_characters, value); }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TItem> items { get => _items; set => Merge(_items, value); }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TBuilding> buildings { get => _buildings; set => Merge(_buildings, value); }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TInventory> inventories { get => _inventories; set => Merge(_inventories, value); }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TProgress> progress { get => _progress; set => Merge(_progress, value); }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TQuest> quests { get => _quests; set => Merge(_quests, value); }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TQuestGroup> questsGroups { get => _questsGroups; set => Merge(_questsGroups, value); }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TStatistics> statistics { get => _statistics; set => Merge(_statistics, value); }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TInBox> inbox { get => _inbox; set => Merge(_inbox, value); }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TSale> sales { get => _sales; set => Merge(_sales, value); }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TIncrementalSale> incrementalSales { get => _incrementalSales; set => Merge(_incrementalSales, value); }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TFriend> friends { get => _friends; set => Merge(_friends, value); }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, TSuggestedFriends> suggestedFriends { get => _suggestedFriends; set => Merge(_suggestedFriends, value); }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, ChestDynamicModel> playerChests { get => _playerChests; set => Merge(_playerChests, value); }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, ChestDynamicModel> freeChests { get => _freeChests; set => Merge(_freeChests, value); }

        /// <summary>
        /// These key views are live. Enumerating one while a merge, Set or Remove changes the
        /// section throws InvalidOperationException.
        /// </summary>
        public IEnumerable<string> Players => _players.Keys;

        public PlayerDynamicModel GetPlayer(string id) => _players.GetValueOrDefault(id);

        public IEnumerable<string> Characters => _characters.Keys;

        public CharacterDynamicModel GetCharacter(string id) => _characters.GetValueOrDefault(id);

        /// <summary>
        /// mainCharacter is checked first because a lookup with a null key throws. A null id and an
        /// unknown id both give null.
        /// </summary>
        public CharacterDynamicModel GetMainCharacter() => mainCharacter == null ? null : _characters.GetValueOrDefault(mainCharacter);

        public IEnumerable<string> Items => _items.Keys;

        public ItemDynamicModel GetItem(string id) => _items.GetValueOrDefault(id);

        /// <summary>
        /// The model must be a TItem, or the cast throws InvalidCastException. An existing entry
        /// under the id is replaced outright, not merged.
        /// </summary>
        public void SetItem(string id, ItemDynamicModel model)
        {
            _items[id] = (TItem)model;
        }

        public void RemoveItem(string id)
        {
            // Removing an id that is not held does nothing.
            _items.Remove(id);
        }

        public IEnumerable<string> Buildings => _buildings.Keys;

        public BuildingDynamicModel GetBuilding(string id) => _buildings.GetValueOrDefault(id);

        public void SetBuilding(string id, BuildingDynamicModel model)
        {
            // As with items, the cast requires a TBuilding, and the entry is replaced whole.
            _buildings[id] = (TBuilding)model;
        }

        public void RemoveBuilding(string id)
        {
            _buildings.Remove(id);
        }

        public IEnumerable<string> Inventories => _inventories.Keys;

        public InventoryDynamicModel GetInventory(string id) => _inventories.GetValueOrDefault(id);

        public InventoryDynamicModel GetInventoryByTemplateId(string templateId)
        {
            // Scans every inventory and returns the first whose templateId matches, in the
            // dictionary's enumeration order. Gives null when none matches.
            return _inventories.Values.FirstOrDefault(inventory => inventory.templateId == templateId);
        }

        public ProgressDynamicModel GetProgressByTemplateId(string templateId)
        {
            // The same scan over the progress section: among entries with equal template ids,
            // whichever is enumerated first is returned.
            return _progress.Values.FirstOrDefault(chapter => chapter.templateId == templateId);
        }

        public IEnumerable<string> Quests => _quests.Keys;

        public QuestDynamicModel GetQuest(string id) => _quests.GetValueOrDefault(id);

        public void SetQuest(string id, QuestDynamicModel model)
        {
            // Replaces the entry under the id. A model that is not a TQuest makes the cast throw.
            _quests[id] = (TQuest)model;
        }

        public IEnumerable<string> QuestsGroups => _questsGroups.Keys;

        public QuestGroupDynamicModel GetQuestGroup(string id) => _questsGroups.GetValueOrDefault(id);

        public void SetQuestsGroup(string id, QuestGroupDynamicModel model)
        {
            // The same cast rule applies with TQuestGroup, and the entry is replaced, not merged.
            _questsGroups[id] = (TQuestGroup)model;
        }

        public StatisticsDynamicModel GetStatistic(string id) => _statistics.GetValueOrDefault(id);

        public void SetStatistic(string id, StatisticsDynamicModel model)
        {
            // The same cast rule applies with TStatistics.
            _statistics[id] = (TStatistics)model;
        }

        public IEnumerable<string> InBox => _inbox.Keys;

        public InBoxModel GetInBoxMessage(string id) => _inbox.GetValueOrDefault(id);

        public IEnumerable<string> Sales => _sales.Keys;

        public SaleDynamicModel GetSale(string id) => _sales.GetValueOrDefault(id);

        public IEnumerable<string> IncrementalSales => _incrementalSales.Keys;

        public IncrementalSaleDynamicModel GetIncrementalSale(string id) => _incrementalSales.GetValueOrDefault(id);

        public IEnumerable<string> PlayerChests => _playerChests.Keys;

        public ChestDynamicModel GetPlayerChest(string id) => _playerChests.GetValueOrDefault(id);

        public IEnumerable<string> FreeChests => _freeChests.Keys;

        public ChestDynamicModel GetFreeChest(string id) => _freeChests.GetValueOrDefault(id);

        public void Clear()
        {
            // The sections are gathered as non-generic IDictionary so one loop can clear all
            // sixteen despite their different value types. The dictionaries are emptied rather
            // than replaced, so held references see the cleared state.
            IDictionary[] sections =
            {
                _players, _characters, _items, _buildings, _inventories, _progress, _quests, _questsGroups,
                _statistics, _inbox, _sales, _incrementalSales, _friends, _suggestedFriends, _playerChests, _freeChests
            };
            foreach (IDictionary section in sections)
            {
                section.Clear();
            }
            // The main character id is cleared too, so GetMainCharacter then gives null.
            mainCharacter = null;
        }

        /// <summary>
        /// Runs once Json.NET has finished reading a text into this object, so the removals follow
        /// the merge: an id that is both sent and named in removed ends up removed.
        /// </summary>
        [OnDeserialized]
        private void RemoveEntries(StreamingContext context)
        {
            if (removed == null)
            {
                return;
            }
            foreach (KeyValuePair<string, string[]> section in removed)
            {
                // The section name must match a property name exactly, such as "items", whose
                // value is the live dictionary. Field names, unknown names, and names such as
                // "Items", whose value is a key collection rather than an IDictionary, are
                // skipped.
                IDictionary entries = GetType().GetProperty(section.Key)?.GetValue(this) as IDictionary;
                if (entries == null || section.Value == null)
                {
                    continue;
                }
                foreach (string id in section.Value)
                {
                    // Removing an id the section lacks does nothing.
                    entries.Remove(id);
                }
            }
            // Reset so that a later text without a removed object does not repeat these deletions.
            removed = null;
        }

        /// <summary>
        /// Adds the new entries and populates the ones already held in place, as the text gives whole
        /// entries: a field that is null in it keeps the held value.
        /// </summary>
        private static void Merge<T>(Dictionary<string, T> section, Dictionary<string, T> update)
        {
            foreach (KeyValuePair<string, T> entry in update)
            {
                // An entry is populated in place only when both the held object and the incoming
                // one are non-null. A new id is added, and a null incoming value is stored over
                // the held one.
                if (section.TryGetValue(entry.Key, out T held) && held != null && entry.Value != null)
                {
                    // The incoming entry is turned back into JSON without its nulls and written
                    // onto the held object, so callers keep the same instance. A value-type field
                    // that the text left out still carries the fresh object's value and overwrites
                    // the held one.
                    JsonConvert.PopulateObject(JsonConvert.SerializeObject(entry.Value, IgnoreNulls), held);
                }
                else
                {
                    // Covers a new id, a held null and an incoming null alike.
                    section[entry.Key] = entry.Value;
                }
            }
        }
    }
}
