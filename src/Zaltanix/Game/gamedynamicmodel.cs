/*
 * Closes the generic corebase GameDynamicModel over this game's concrete data types for players,
 * characters, items, buildings, inventories, progress, quests, quest groups, statistics, inbox,
 * sales, incremental sales, friends and suggested friends. It adds no members, so all behaviour
 * comes from the base class.
 */
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.coreserver.friends;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Model.Statistics;
using timeTravel;

namespace Zaltanix.Game
{
	public class GameDynamicModel : zaltanix.corebase.GameDynamicModel<
		PlayerDynamicModel, CharacterDynamicModel,  ItemDynamicModel,
		BuildingDynamicModel, InventoryDynamicModel, ProgressDynamicModel, QuestDynamicModel, 
		QuestGroupDynamicModel, StatisticsDynamicModel, InBoxModel, SaleDynamicModel, IncrementalSaleDynamicModel,
		FriendModel, SuggestedFriendsModel>
    {
    }
}
