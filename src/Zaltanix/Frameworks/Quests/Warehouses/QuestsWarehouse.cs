using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Frameworks.Quests.Warehouses
{
    /// <summary>The player's quests, by the player's quest id.</summary>
    public class QuestsWarehouse : Warehouse<Quest>
    {
    }
}
