using zaltanix.core.model.character;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Game.Warehouses
{
    /// <summary>The player's characters, by character id.</summary>
    public class CharacterWarehouse : Warehouse<Character>
    {
    }
}
