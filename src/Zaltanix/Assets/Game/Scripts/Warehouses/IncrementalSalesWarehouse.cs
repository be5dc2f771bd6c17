using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Assets.Game.Scripts.Warehouses
{
    /// <summary>The incremental sales offered to the player, by sale id.</summary>
    public class IncrementalSalesWarehouse : Warehouse<IIncrementalSale>
    {
    }
}
