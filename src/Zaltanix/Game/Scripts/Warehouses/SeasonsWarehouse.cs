using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Game.Scripts.Warehouses
{
    /// <summary>The seasons, by season id.</summary>
    public class SeasonsWarehouse : Warehouse<ISeason>
    {
    }
}
