/*
 * Applies item and inventory actions to the local player's data first and only then tells the
 * server. Each public method checks its inputs against the dynamic and static models and returns
 * the first failing ErrorCodes value, leaving everything unchanged. If every check passes, it
 * edits the models, keeps the item and inventory warehouses in step, and sends one CallItem
 * through Send. SetSlots is the single place slot arrays are replaced, and it re-resolves the
 * matching Inventory so its position lookups stay current. Take and UseUp share one rule: an item
 * whose quantity reaches zero leaves the model, the item warehouse and its slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Kernel;
using Zenject;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.buildingservice.craft;
using zaltanix.coreserver.calls.data.item;
using zaltanix.coreserver.calls.inventoryService;
using zaltanix.coreserver.controllers;

namespace zaltanix.corebase
{
    /// <summary>
    /// Moves, swaps, removes, improves and crafts the player's items. Each action is checked and
    /// applied to the player's data and warehouses at once, returns an ErrorCodes value and is sent
    /// to the server; a refusal there is a SyncErrorEvent. Ingredients, where given, are used up.
    /// </summary>
    public class ItemSystem
    {
        /// <summary>
        /// The local player's models; every action reads and writes these directly, before any
        /// server answer exists.
        /// </summary>
        [Inject(Id = "localplayer")] private IGameDynamicModel _dynamicModel;
        [Inject] private IGameStaticModel _staticModel;
        [Inject] private IWarehouse<Item> _itemWarehouse;
        [Inject] private IWarehouse<Inventory> _inventoryWarehouse;
        [Inject] private ServerTimeController _serverTime;
        [Inject] private CallFactory _callFactory;
        [Inject] private IMessageBusGlobalSubscriber _messageBus;

        /// <summary>
        /// Checks run in this order: both inventories exist, both positions fall within their
        /// templates' sizes, the source slot is filled and the target slot is empty. When both ids
        /// name the same inventory, the second SetSlots works on the array the first one produced,
        /// so the item is not duplicated.
        /// </summary>
        public int Move(string inventoryId, int slot, string targetInventoryId, int targetSlot)
        {
            InventoryDynamicModel source = _dynamicModel.GetInventory(inventoryId);
            InventoryDynamicModel target = _dynamicModel.GetInventory(targetInventoryId);
            if (source == null || target == null) return ErrorCodes.ItemsInventoryNotFound;
            if (!IsSlot(source, slot) || !IsSlot(target, targetSlot)) return ErrorCodes.ItemsInvalidSlot;
            string itemId = source.GetSlotByPosition(slot).itemId;
            if (itemId == null) return ErrorCodes.ItemsSlotEmpty;
            if (target.GetSlotByPosition(targetSlot).itemId != null) return ErrorCodes.ItemsSlotTaken;

            SetSlots(source, source.slots.Where(s => s.position != slot));
            SetSlots(target, target.slots.Append(new Slot { position = targetSlot, itemId = itemId }));
            Send<CallMove>(call =>
            {
                call.SourceInventoryId = inventoryId;
                // The server call takes slot positions as text, so each int is sent through
                // ToString.
                call.SoruceSlotID = slot.ToString();
                call.TargetInventoryId = targetInventoryId;
                call.TargetSlotID = targetSlot.ToString();
            });
            return ErrorCodes.ItemsNone;
        }

        public int Swap(string inventoryId, int slot, int targetSlot)
        {
            InventoryDynamicModel inventory = _dynamicModel.GetInventory(inventoryId);
            if (inventory == null) return ErrorCodes.ItemsInventoryNotFound;
            if (!IsSlot(inventory, slot) || !IsSlot(inventory, targetSlot)) return ErrorCodes.ItemsInvalidSlot;
            // Only two empty slots are refused; one empty and one filled slot is a valid swap that
            // simply moves the item.
            if (inventory.GetSlotByPosition(slot).itemId == null && inventory.GetSlotByPosition(targetSlot).itemId == null) return ErrorCodes.ItemsSlotEmpty;

            // New Slot objects are built instead of changing positions in place, so slots read
            // earlier keep their old values. Example: with A at 1 and B at 3, swapping 1 and 3
            // gives B at 1 and A at 3; if 3 is empty, A alone moves to 3.
            SetSlots(inventory, inventory.slots.Select(s => new Slot
            {
                position = s.position == slot ? targetSlot : s.position == targetSlot ? slot : s.position,
                itemId = s.itemId,
            }));
            Send<CallSwap>(call =>
            {
                call.SourceInventoryId = inventoryId;
                call.SoruceSlotID = slot.ToString();
                call.TargetSlotID = targetSlot.ToString();
            });
            return ErrorCodes.ItemsNone;
        }

        /// <summary>Takes a quantity of the item in a slot; an item with none left is gone.</summary>
        public int Remove(string inventoryId, int slot, int quantity)
        {
            InventoryDynamicModel inventory = _dynamicModel.GetInventory(inventoryId);
            if (inventory == null) return ErrorCodes.ItemsInventoryNotFound;
            ItemDynamicModel item = _dynamicModel.GetItem(inventory.GetSlotByPosition(slot).itemId ?? "");
            if (item == null) return ErrorCodes.ItemsSlotEmpty;
            // Taking exactly the whole quantity is allowed; Take then deletes the item.
            if (item.quantity < quantity) return ErrorCodes.ItemsNotEnoughQuantity;

            Take(inventory, item, quantity);
            Send<CallRemove>(call =>
            {
                call.SourceInventoryId = inventoryId;
                call.ItemId = item.id;
                call.Quantity = quantity;
            });
            return ErrorCodes.ItemsNone;
        }

        /// <summary>Raises an item's level by one.</summary>
        public int ImproveItem(string itemId, Inventory inventory, List<Item> ingredients)
        {
            ItemDynamicModel item = _dynamicModel.GetItem(itemId);
            if (item == null) return ErrorCodes.ItemsNotFound;

            // The level is raised locally before the ingredients are consumed and the call is
            // sent.
            item.level++;
            string[] used = UseUp(ingredients);
            Send<CallImproveItem>(call =>
            {
                call.DynamicItemId = itemId;
                call.Ingredients = used;
            });
            return ErrorCodes.ItemsNone;
        }

        /// <summary>Makes a new item of a template in the inventory's first free slot.</summary>
        public int CraftItem(string templateId, Inventory inventory, List<Item> ingredients, int quantity)
        {
            if (_staticModel.GetItem(templateId) == null) return ErrorCodes.ItemsInvalidTemplate;
            InventoryDynamicModel model = _dynamicModel.GetInventory(inventory.Id);
            int size = _staticModel.GetInventory(model.templateId).size;
            // Positions are cast to int? so that a full inventory yields null and then -1, rather
            // than the default 0, which is a real position. Example: size 4 with 0 and 1 filled
            // gives 2.
            int position = Enumerable.Range(0, size).Cast<int?>().FirstOrDefault(p => model.GetSlotByPosition(p.Value).itemId == null) ?? -1;
            if (position < 0) return ErrorCodes.ItemsInventoryFull;

            int number = 1;
            // Picks the first unused id of the form template_number: with sword_1 and sword_2
            // present, the new item becomes sword_3.
            while (_dynamicModel.GetItem(templateId + "_" + number) != null)
            {
                number++;
            }
            ItemDynamicModel item = new ItemDynamicModel { id = templateId + "_" + number, templateId = templateId, quantity = quantity };
            _dynamicModel.SetItem(item.id, item);
            Item crafted = new Item();
            crafted.Init(_staticModel.GetItem(templateId), item);
            // The new Item wraps the same ItemDynamicModel stored in the player's data, so later
            // changes to that model show through it.
            _itemWarehouse.Register(item.id, crafted);
            SetSlots(model, model.slots.Append(new Slot { position = position, itemId = item.id }));
            string[] used = UseUp(ingredients);
            Send<CallCraftItem>(call =>
            {
                call.TemplateId = templateId;
                call.InventoryId = model.id;
                call.ItemId = item.id;
                call.Quantity = quantity;
                call.Ingredients = used;
            });
            return ErrorCodes.ItemsNone;
        }

        private bool IsSlot(InventoryDynamicModel inventory, int position)
        {
            return position >= 0 && position < _staticModel.GetInventory(inventory.templateId).size;
        }

        /// <summary>Gives an inventory new slots, and links its items again.</summary>
        private void SetSlots(InventoryDynamicModel inventory, IEnumerable<Slot> slots)
        {
            // Slots stay sorted by position and are replaced as a new array; the matching
            // Inventory, if the warehouse has one, then rebuilds its position map.
            inventory.slots = slots.OrderBy(s => s.position).ToArray();
            (_inventoryWarehouse.Find(inventory.id) as IResolvable)?.ResolveReferences();
        }

        private void Take(InventoryDynamicModel inventory, ItemDynamicModel item, int quantity)
        {
            item.quantity -= quantity;
            // A stack with quantity left stays; at zero or below, the item leaves the player's
            // data, the item warehouse and its inventory's slots.
            if (item.quantity > 0) return;
            _dynamicModel.RemoveItem(item.id);
            _itemWarehouse.Unregister(item.id);
            SetSlots(inventory, inventory.slots.Where(s => s.itemId != item.id));
        }

        /// <summary>Removes the ingredients from wherever they are, and gives their ids.</summary>
        private string[] UseUp(List<Item> ingredients)
        {
            if (ingredients == null) return new string[0];
            foreach (Item ingredient in ingredients)
            {
                // Uses the first inventory whose slots hold the ingredient's id, in the order the
                // player's inventory ids are listed.
                InventoryDynamicModel inventory = _dynamicModel.Inventories.Select(_dynamicModel.GetInventory)
                    .First(i => i.GetSlotByItemId(ingredient.Id) != Slot.NullSlot);
                // The ingredient's whole current quantity is taken, so each ingredient item is
                // removed entirely.
                Take(inventory, _dynamicModel.GetItem(ingredient.Id), ingredient.Quantity);
            }
            // Ids are read from the Item objects after removal; each still holds its own dynamic
            // model, so Id still returns the right value.
            return ingredients.Select(i => i.Id).ToArray();
        }

        private void Send<T>(Action<T> setUp) where T : CallItem
        {
            T call = _callFactory.Create<T>();
            // Time is stamped before setUp, so every call carries the server clock from when the
            // action was applied locally.
            call.Time = _serverTime.GetServerTimestamp();
            setUp(call);
            // There is no success handler because the local change is already applied; only a
            // refusal matters, and it is announced as a SyncErrorEvent so the client can resync.
            call.Call(null, reply => _messageBus.Notify(new SyncErrorEvent()));
        }
    }
}
