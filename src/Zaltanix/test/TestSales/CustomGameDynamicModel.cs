/*
 * Local player dynamic model built from the generic GameDynamicModel, with CustomSaleDynamicModel
 * in the sale slot and the shared model types in every other slot. The sales test installer binds
 * it as the "localplayer" model, so sale data is typed as CustomSaleDynamicModel, whose extra
 * field CustomSale reads.
 */
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.coreserver.friends;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Model.Statistics;

namespace Zaltanix.Test.TestSales
{
    public class CustomGameDynamicModel :
        GameDynamicModel<
            PlayerDynamicModel,
            CharacterDynamicModel,
            ItemDynamicModel,
            BuildingDynamicModel,
            InventoryDynamicModel,
            ProgressDynamicModel,
            QuestDynamicModel,
            QuestGroupDynamicModel,
            StatisticsDynamicModel,
            InBoxModel,
            CustomSaleDynamicModel,
            IncrementalSaleDynamicModel,
            FriendModel,
            SuggestedFriendsModel
        >
    {
    }
}
