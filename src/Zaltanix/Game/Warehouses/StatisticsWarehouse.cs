using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Statistics;

namespace Zaltanix.Game.Warehouses
{
    /// <summary>The player's statistics, by id.</summary>
    public class StatisticsWarehouse : Warehouse<Statistic>
    {
    }
}
