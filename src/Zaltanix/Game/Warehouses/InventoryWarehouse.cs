using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Game.Warehouses
{
    /// <summary>The player's inventories, by inventory id.</summary>
    public class InventoryWarehouse : Warehouse<Inventory>
    {
    }
}
