using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Game.Warehouses
{
    /// <summary>The user's players, by player id.</summary>
    public class PlayerWarehouse : Warehouse<Player>
    {
    }
}
