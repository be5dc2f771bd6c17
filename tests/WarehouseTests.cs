/*
 * Checks that an inventory's slot links to a later-registered item only after a resolve pass, and
 * that a later slot change reaches it only through a full re-resolve.
 */
using Xunit;
using zaltanix.corebase;
using Zaltanix.Game.Warehouses;

namespace Game.Tests
{
    public class WarehouseTests
    {
        [Fact]
        public void PendingReferencesResolveOnlyWhenTheWarehouseResolvesThem()
        {
            ItemWarehouse items = new ItemWarehouse();
            InventoryWarehouse inventories = new InventoryWarehouse();
            // Slot 0 names "sword" before that item exists, so Init cannot link it.
            InventoryDynamicModel model = new InventoryDynamicModel { id = "BAG", slots = new[] { new Slot { position = 0, itemId = "sword" } } };
            Inventory bag = new Inventory();
            bag.Init(new InventoryStaticModel(), model, items, null);
            inventories.Register(bag.Id, bag);

            // The item arrives after the inventory that refers to it: nothing links them yet.
            Item sword = new Item();
            sword.Init(new ItemStaticModel(), new ItemDynamicModel { id = "sword" });
            items.Register(sword.Id, sword);
            // Registering the item alone links nothing.
            Assert.Null(inventories.Find("BAG").GetItemBySlotPosition(0));

            inventories.ResolvePending();
            Assert.Same(sword, bag.GetItemBySlotPosition(0));

            // Once resolved it is no longer pending: a changed slot needs ResolveAllReferences.
            model.slots = new[] { new Slot { position = 1, itemId = "sword" } };
            inventories.ResolvePending();
            Assert.Same(sword, bag.GetItemBySlotPosition(0));
            inventories.ResolveAllReferences();
            // The full pass empties slot 0 and rebinds the sword at slot 1.
            Assert.Null(bag.GetItemBySlotPosition(0));
            Assert.Same(sword, bag.GetItemBySlotPosition(1));
        }
    }
}
