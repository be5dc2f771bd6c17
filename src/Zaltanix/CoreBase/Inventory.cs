using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Warehouses;

namespace zaltanix.corebase
{
    /// <summary>
    /// An inventory of the player. Its slots refer to items by id: resolving its references links
    /// each filled position to the item in the item warehouse, so whoever changes its slots resolves
    /// it again.
    /// </summary>
    public class Inventory : IResolvable
    {
        private InventoryDynamicModel _dynamicModel;
        private IWarehouse<Item> _itemWarehouse;
        private readonly Dictionary<int, Item> _items = new Dictionary<int, Item>();

        public string Id => _dynamicModel.id;

        public void Init(InventoryStaticModel staticModel, InventoryDynamicModel dynamicModel,
            IWarehouse<Item> itemWarehouse, IGameDynamicModel gameDynamicModel)
        {
            _dynamicModel = dynamicModel;
            _itemWarehouse = itemWarehouse;
        }

        public void ResolveReferences()
        {
            _items.Clear();
            foreach (Slot slot in _dynamicModel.slots)
            {
                _items[slot.position] = _itemWarehouse.Find(slot.itemId);
            }
        }

        /// <summary>The item at the position, or null for an empty one.</summary>
        public Item GetItemBySlotPosition(int position)
        {
            return _items.GetValueOrDefault(position);
        }
    }
}
