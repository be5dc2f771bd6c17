using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Assets.Game.Scripts.Warehouses
{
    /// <summary>The arenas, by arena id.</summary>
    public class ArenasWarehouse : Warehouse<Arena>
    {
    }
}
