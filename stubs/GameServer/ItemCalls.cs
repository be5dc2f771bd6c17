// Stand-in for the game server's item, progress and character calls (not the real one): swaps and
// moves slots, removes, improves and crafts items, sets a chapter's progress and evolves a character,
// in the player's data.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    sealed partial class Call
    {
        /// <summary>The client's item error codes (zaltanix.ErrorCodes).</summary>
        static class ItemErrors
        {
            public const int InventoryNotFound = 2001, SlotEmpty = 2002, SlotTaken = 2003, InvalidSlot = 2004,
                NotFound = 2005, InvalidTemplate = 2006, InventoryFull = 2007, NotEnoughQuantity = 2008;
        }

        Action ItemHandler()
        {
            switch (_name)
            {
                case "CallSwap": return SwapSlots;
                case "CallMove": return MoveSlot;
                case "CallRemove": return RemoveItem;
                case "CallImproveItem": return ImproveItem;
                case "CallCraftItem": return CraftItem;
                case "CallProgressSet": return SetProgress;
                case "CallCharacterEvolve": return EvolveCharacter;
                default: return null;
            }
        }

        JObject Inventory(string field) => _user.data["inventories"]?[Text(field) ?? ""] as JObject;

        JArray Slots(JObject inventory) => (JArray)inventory["slots"];

        JObject SlotAt(JObject inventory, int position) => Slots(inventory).OfType<JObject>().FirstOrDefault(s => s.Value<int>("position") == position);

        int Size(JObject inventory) => _server.data.Section("inventories")[inventory.Value<string>("templateId")].Value<int>("size");

        /// <summary>A slot position the call names, if the inventory has it.</summary>
        int? Position(JObject inventory, string field)
        {
            if (!int.TryParse(Text(field), out int position) || position < 0 || position >= Size(inventory))
            {
                Fail(ItemErrors.InvalidSlot);
                return null;
            }
            return position;
        }

        void SwapSlots()
        {
            JObject inventory = Inventory("SourceInventoryId");
            if (inventory == null)
            {
                Fail(ItemErrors.InventoryNotFound);
                return;
            }
            int? from = Position(inventory, "SoruceSlotID"), to = Position(inventory, "TargetSlotID");
            if (from == null || to == null) return;
            JObject fromSlot = SlotAt(inventory, from.Value), toSlot = SlotAt(inventory, to.Value);
            if (fromSlot == null && toSlot == null)
            {
                Fail(ItemErrors.SlotEmpty);
                return;
            }
            if (fromSlot != null) fromSlot["position"] = to.Value;
            if (toSlot != null) toSlot["position"] = from.Value;
            DataChanged("inventories", inventory.Value<string>("id"));
        }

        void MoveSlot()
        {
            JObject source = Inventory("SourceInventoryId"), target = Inventory("TargetInventoryId");
            if (source == null || target == null)
            {
                Fail(ItemErrors.InventoryNotFound);
                return;
            }
            int? from = Position(source, "SoruceSlotID"), to = Position(target, "TargetSlotID");
            if (from == null || to == null) return;
            JObject slot = SlotAt(source, from.Value);
            if (slot == null)
            {
                Fail(ItemErrors.SlotEmpty);
                return;
            }
            if (SlotAt(target, to.Value) != null)
            {
                Fail(ItemErrors.SlotTaken);
                return;
            }
            slot.Remove();
            Slots(target).Add(new JObject { ["position"] = to.Value, ["itemId"] = slot["itemId"] });
            DataChanged("inventories", source.Value<string>("id"));
            DataChanged("inventories", target.Value<string>("id"));
        }

        /// <summary>Takes a quantity of an item; an item with none left leaves its slot and the player's items.</summary>
        bool TakeItem(string itemId, int quantity)
        {
            if (!(_user.data["items"]?[itemId] is JObject item)) return Fail(ItemErrors.NotFound);
            if (item.Value<int>("quantity") < quantity) return Fail(ItemErrors.NotEnoughQuantity);
            item["quantity"] = item.Value<int>("quantity") - quantity;
            if (item.Value<int>("quantity") <= 0)
            {
                ((JObject)_user.data["items"]).Remove(itemId);
                foreach (JObject inventory in ((JObject)_user.data["inventories"]).Properties().Select(p => (JObject)p.Value))
                {
                    JObject slot = Slots(inventory).OfType<JObject>().FirstOrDefault(s => s.Value<string>("itemId") == itemId);
                    if (slot == null) continue;
                    slot.Remove();
                    DataChanged("inventories", inventory.Value<string>("id"));
                }
            }
            DataChanged("items", itemId);
            return true;
        }

        void RemoveItem()
        {
            if (Inventory("SourceInventoryId") == null)
            {
                Fail(ItemErrors.InventoryNotFound);
                return;
            }
            TakeItem(Text("ItemId"), _data.Value<int>("Quantity"));
        }

        bool UseIngredients() => (_data["Ingredients"] as JArray ?? new JArray()).Values<string>().All(id => TakeItem(id, _user.data["items"]?[id]?.Value<int>("quantity") ?? 1));

        void ImproveItem()
        {
            string id = Text("DynamicItemId");
            if (!(_user.data["items"]?[id ?? ""] is JObject item))
            {
                Fail(ItemErrors.NotFound);
                return;
            }
            if (!UseIngredients()) return;
            item["level"] = item.Value<int>("level") + 1;
            DataChanged("items", id);
        }

        void CraftItem()
        {
            string templateId = Text("TemplateId"), id = Text("ItemId");
            JObject inventory = Inventory("InventoryId");
            if (_server.data.Section("items")?[templateId ?? ""] == null)
            {
                Fail(ItemErrors.InvalidTemplate);
                return;
            }
            if (inventory == null)
            {
                Fail(ItemErrors.InventoryNotFound);
                return;
            }
            int position = Enumerable.Range(0, Size(inventory)).FirstOrDefault(p => SlotAt(inventory, p) == null, -1);
            if (position < 0)
            {
                Fail(ItemErrors.InventoryFull);
                return;
            }
            if (string.IsNullOrEmpty(id) || _user.data["items"]?[id] != null)
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            if (!UseIngredients()) return;
            if (!(_user.data["items"] is JObject items)) _user.data["items"] = items = new JObject();
            items[id] = new JObject { ["id"] = id, ["templateId"] = templateId, ["level"] = 0, ["quantity"] = _data.Value<int>("Quantity") };
            Slots(inventory).Add(new JObject { ["position"] = position, ["itemId"] = id });
            DataChanged("items", id);
            DataChanged("inventories", inventory.Value<string>("id"));
        }

        /// <summary>Sets the level reached in a chapter of the static data's leveling.</summary>
        void SetProgress()
        {
            string chapter = Text("chapter");
            if (_server.data.Section("leveling")?[chapter ?? ""] == null)
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            if (!(_user.data["progress"] is JObject progress)) _user.data["progress"] = progress = new JObject();
            JObject entry = progress.Properties().Select(p => (JObject)p.Value).FirstOrDefault(p => p.Value<string>("templateId") == chapter);
            if (entry == null) progress[chapter] = entry = new JObject { ["id"] = chapter, ["templateId"] = chapter };
            entry["currentLevel"] = _data.Value<int>("currentLevel");
            DataChanged("progress", entry.Value<string>("id"));
        }

        void EvolveCharacter()
        {
            string id = Text("CharacterId");
            if (!(_user.data["characters"]?[id ?? ""] is JObject character))
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            character["evolution"] = character.Value<int>("evolution") + 1;
            DataChanged("characters", id);
        }
    }
}
