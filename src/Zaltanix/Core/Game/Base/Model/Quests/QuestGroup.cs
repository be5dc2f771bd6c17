using System.Collections.Generic;
using System.Linq;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.MVC;
using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    /// <summary>
    /// A quest group of the player over its template and its entry in the player's data. Its quests
    /// (by the player's quest ids, in the data's order; null for an id the quests warehouse lacks)
    /// are linked when its warehouse resolves it.
    /// </summary>
    public class QuestGroup : IModel, IResolvable
    {
        private IWarehouse<Quest> _questsWarehouse;

        public QuestGroup(QuestGroupStaticModel template, QuestGroupDynamicModel data)
        {
            Template = template;
            Data = data;
            Quests = new Dictionary<string, Quest>();
        }

        public QuestGroupStaticModel Template { get; }

        public QuestGroupDynamicModel Data { get; }

        public string Id => Data.id;

        public Dictionary<string, Quest> Quests { get; }

        /// <summary>How many of the group's quests are still to be claimed.</summary>
        public int ActiveQuests => Quests.Values.Count(quest => quest != null && !quest.IsClaimed);

        /// <summary>Where the group finds its quests; the container gives it, or the quest groups warehouse for a group made by hand.</summary>
        [Inject]
        public void UseQuestsFrom(IWarehouse<Quest> questsWarehouse)
        {
            _questsWarehouse = questsWarehouse;
        }

        public void ResolveReferences()
        {
            Quests.Clear();
            if (_questsWarehouse == null || Data.quests == null)
            {
                return;
            }
            foreach (string questId in Data.quests)
            {
                Quests[questId] = _questsWarehouse.Find(questId);
            }
        }

        public class Factory : PlaceholderFactory<QuestGroupStaticModel, QuestGroupDynamicModel, QuestGroup>
        {
        }
    }
}
