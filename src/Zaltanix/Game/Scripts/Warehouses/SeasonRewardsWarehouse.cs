using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Game.Scripts.Warehouses
{
    /// <summary>The season rewards, by reward id.</summary>
    public class SeasonRewardsWarehouse : Warehouse<ISeasonReward>
    {
    }
}
