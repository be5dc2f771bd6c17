using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using Zenject;

namespace Zaltanix.Frameworks.Quests.Warehouses
{
    /// <summary>The player's quest groups, by the player's group id; each group finds its quests in the quests warehouse.</summary>
    public class QuestsGroupsWarehouse : Warehouse<QuestGroup>
    {
        [Inject] private IWarehouse<Quest> _questsWarehouse;

        public override void Register(string id, QuestGroup value)
        {
            value?.UseQuestsFrom(_questsWarehouse);
            base.Register(id, value);
        }
    }
}
