/*
 * Checks ItemSystem's slot rules on a freshly registered guest in the TestItem scene. Each test
 * calls ItemSystem, then reads the local player's dynamic model from the same container to see the
 * effect. The tests rely on the guest's starting data: item_1 sits in PLAYERBASE slot 0, item_2
 * holds one unit in slot 1, slots 2, 3 and 5 are empty, and slot 10 is out of range.
 */
using Xunit;
using Zenject;
using zaltanix;
using zaltanix.corebase;

namespace Game.Tests
{
    public class ItemSystemTests : PlayerTest
    {
        private readonly ItemSystem _items;
        private readonly IGameDynamicModel _model;

        public ItemSystemTests()
        {
            DiContainer container = RegisteredGuest("TestItem");
            // Both are resolved from the container of one registered guest, so changes made
            // through _items are visible in _model.
            _items = container.Resolve<ItemSystem>();
            _model = container.Resolve<IGameDynamicModel>("localplayer");
        }

        [Fact]
        public void SlotsMoveAndSwapOnlyBetweenPlacesThatAllowIt()
        {
            // The failing calls come first and must leave every slot as it was, because the second
            // half relies on item_1 still being in slot 0 and slot 5 being empty.
            Assert.Equal(ErrorCodes.ItemsInventoryNotFound, _items.Swap("BAG", 0, 1));
            Assert.Equal(ErrorCodes.ItemsInvalidSlot, _items.Swap("PLAYERBASE", 0, 10));
            Assert.Equal(ErrorCodes.ItemsSlotEmpty, _items.Swap("PLAYERBASE", 2, 3));
            Assert.Equal(ErrorCodes.ItemsSlotTaken, _items.Move("PLAYERBASE", 0, "PLAYERBASE", 1));
            Assert.Equal(ErrorCodes.ItemsSlotEmpty, _items.Move("PLAYERBASE", 5, "EQUIPMENT", 0));

            // Swapping with an empty slot acts as a move, so item_1 lands in slot 5.
            Assert.Equal(ErrorCodes.ItemsNone, _items.Swap("PLAYERBASE", 0, 5));
            Assert.Equal("item_1", _model.GetInventory("PLAYERBASE").GetSlotByPosition(5).itemId);
            // After a move between inventories, the emptied source slot reads as Slot.NullSlot
            // rather than null.
            Assert.Equal(ErrorCodes.ItemsNone, _items.Move("PLAYERBASE", 5, "EQUIPMENT", 3));
            Assert.Equal(Slot.NullSlot, _model.GetInventory("PLAYERBASE").GetSlotByPosition(5));
            Assert.Equal("item_1", _model.GetInventory("EQUIPMENT").GetSlotByPosition(3).itemId);
        }

        [Fact]
        public void RemovingTheLastOfAnItemTakesItOutOfItsSlot()
        {
            // item_2 holds a single unit, so asking for two is refused and the item stays where it
            // is.
            Assert.Equal(ErrorCodes.ItemsNotEnoughQuantity, _items.Remove("PLAYERBASE", 1, 2));

            Assert.Equal(ErrorCodes.ItemsNone, _items.Remove("PLAYERBASE", 1, 1));

            // Removing the last unit takes the item out of the model and out of its slot, so
            // removing again from slot 1 finds it empty.
            Assert.Null(_model.GetItem("item_2"));
            Assert.Equal(Slot.NullSlot, _model.GetInventory("PLAYERBASE").GetSlotByItemId("item_2"));
            Assert.Equal(ErrorCodes.ItemsSlotEmpty, _items.Remove("PLAYERBASE", 1, 1));
        }

        [Fact]
        public void CraftingFillsTheFirstFreeSlotsUntilTheInventoryIsFull()
        {
            // Crafted items go into the model's CRAFTING data, which is why the count at the end
            // is read from the model and not from this wrapper.
            Inventory crafting = new Inventory();
            crafting.Init(null, _model.GetInventory("CRAFTING"), null, _model);

            // A template that cannot be crafted fails without using a slot.
            Assert.Equal(ErrorCodes.ItemsInvalidTemplate, _items.CraftItem("ITEM_GOLDEN", crafting, null, 1));
            for (int i = 1; i < 4; i++)
            {
                Assert.Equal(ErrorCodes.ItemsNone, _items.CraftItem("ITEM_CRAFTING_2", crafting, null, 1));
            }
            // The loop crafts three times; the fourth attempt finds no free slot, and the model
            // then holds four items.
            Assert.Equal(ErrorCodes.ItemsInventoryFull, _items.CraftItem("ITEM_CRAFTING_2", crafting, null, 1));
            Assert.Equal(4, _model.GetInventory("CRAFTING").Count());
        }
    }
}
