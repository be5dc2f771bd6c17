using System.Linq;
using Newtonsoft.Json;

namespace zaltanix.corebase
{
    /// <summary>
    /// An inventory the player owns. Its slots hold only the filled positions; an update from the
    /// server replaces the array, so slot objects read before keep their values.
    /// </summary>
    public class InventoryDynamicModel
    {
        public string id;
        public string templateId;

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public Slot[] slots = new Slot[0];

        public Slot GetSlotByPosition(int position)
        {
            return slots.FirstOrDefault(slot => slot.position == position) ?? Slot.NullSlot;
        }

        public Slot GetSlotByItemId(string itemId)
        {
            return slots.FirstOrDefault(slot => slot.itemId == itemId) ?? Slot.NullSlot;
        }

        /// <summary>The number of filled slots.</summary>
        public int Count()
        {
            return slots.Length;
        }
    }
}
