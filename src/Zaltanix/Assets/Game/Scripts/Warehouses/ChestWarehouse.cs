using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Assets.Game.Scripts.Warehouses
{
    /// <summary>The player's chests, by chest id.</summary>
    public class ChestWarehouse : Warehouse<ChestModel>
    {
    }
}
