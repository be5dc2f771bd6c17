using zaltanix.buildings;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Game.Warehouses
{
    /// <summary>The player's buildings, by building id.</summary>
    public class BuildingWarehouse : Warehouse<Building>
    {
    }
}
