using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Statistics;
using Zaltanix.Game.Warehouses;
using zaltanix.corebase;
using Zenject;

namespace zaltanix.idlecats
{
    /// <summary>
    /// The idle game's player data: the template's sections and the premium researches' levels,
    /// with the warehouses built from them (the statistics, the quests and the quest groups, by the
    /// player's ids). Init builds them; RefreshWarehouses brings them up to the data again, keeping
    /// the objects whose data has not been replaced.
    /// </summary>
    public class GameDynamicModel : Zaltanix.Game.GameDynamicModel
    {
        private readonly Dictionary<string, ResearchDynamicModel> _premiumResearches = new Dictionary<string, ResearchDynamicModel>();

        [Inject] private IGameStaticModel _gameStaticModel;
        [Inject] private IWarehouse<Quest> _questsWarehouse;
        [Inject] private IWarehouse<QuestGroup> _questsGroupsWarehouse;

        /// <summary>The premium researches' levels, by template id; an entry the server sends is merged into the one held.</summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Dictionary<string, ResearchDynamicModel> premiumResearches
        {
            get => _premiumResearches;
            set
            {
                foreach (KeyValuePair<string, ResearchDynamicModel> entry in value)
                {
                    if (_premiumResearches.TryGetValue(entry.Key, out ResearchDynamicModel held) && held != null && entry.Value != null)
                    {
                        held.level = entry.Value.level;
                    }
                    else
                    {
                        _premiumResearches[entry.Key] = entry.Value;
                    }
                }
            }
        }

        public StatisticsWarehouse statisticsWarehouse { get; } = new StatisticsWarehouse();

        public void Init()
        {
            statisticsWarehouse.Clear();
            _questsWarehouse.Clear();
            _questsGroupsWarehouse.Clear();
            RefreshWarehouses();
        }

        public void RefreshWarehouses()
        {
            foreach (string id in statistics.Keys)
            {
                if (statisticsWarehouse.Find(id)?.Data != statistics[id])
                {
                    statisticsWarehouse.Register(id, new Statistic(statistics[id]));
                }
            }
            foreach (string id in Quests)
            {
                QuestDynamicModel data = GetQuest(id);
                QuestStaticModel template = data == null ? null : _gameStaticModel.GetQuest(data.template_id);
                if (template != null && _questsWarehouse.Find(id)?.Data != data)
                {
                    _questsWarehouse.Register(id, new Quest(template, data));
                }
            }
            _questsWarehouse.ResolvePending();
            foreach (string id in QuestsGroups)
            {
                QuestGroupDynamicModel data = GetQuestGroup(id);
                QuestGroupStaticModel template = data == null ? null : _gameStaticModel.GetQuestGroup(data.template_id);
                if (template != null && _questsGroupsWarehouse.Find(id)?.Data != data)
                {
                    _questsGroupsWarehouse.Register(id, new QuestGroup(template, data));
                }
            }
            _questsGroupsWarehouse.ResolveAllReferences();
        }

        /// <summary>The first item of the player made from that template (a booster's items are made from the booster's id), or null.</summary>
        public ItemDynamicModel GetItemByTemplateId(string templateId)
        {
            return items.Values.FirstOrDefault(item => item.templateId == templateId);
        }

        public void RemoveSale(string id)
        {
            sales.Remove(id);
        }

        public class Factory : PlaceholderFactory<GameDynamicModel>
        {
        }
    }
}
