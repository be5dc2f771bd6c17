using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Game.Warehouses
{
    /// <summary>The player's items, by item id.</summary>
    public class ItemWarehouse : Warehouse<Item>
    {
    }
}
