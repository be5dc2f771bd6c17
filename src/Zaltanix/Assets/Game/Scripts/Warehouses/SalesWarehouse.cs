using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Assets.Game.Scripts.Warehouses
{
    /// <summary>The sales offered to the player, by sale id.</summary>
    public class SalesWarehouse : Warehouse<ISale>
    {
    }
}
