using TMPro;
using UnityEngine;
using zaltanix.corebase;

namespace Zaltanix.Game.UI
{
    /// <summary>Shows an inventory, one label a slot: the item in it and its quantity, or "-" when empty.</summary>
    public class InventoryWidget : MonoBehaviour
    {
        public TMP_Text[] slotLabels = new TMP_Text[0];

        private Inventory _inventory;

        public void SetInventory(Inventory inventory)
        {
            _inventory = inventory;
        }

        public void Enable()
        {
            gameObject.SetActive(true);
            for (int position = 0; position < slotLabels.Length; position++)
            {
                Item item = _inventory.GetItemBySlotPosition(position);
                slotLabels[position].text = item != null ? item.Id + " x" + item.Quantity : "-";
            }
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }
    }
}
