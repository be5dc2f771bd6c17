using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Game.Warehouses
{
    /// <summary>The player's progress, by id.</summary>
    public class ProgressWarehouse : Warehouse<Progress>
    {
    }
}
