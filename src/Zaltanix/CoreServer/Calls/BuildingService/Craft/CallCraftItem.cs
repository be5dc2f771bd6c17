namespace zaltanix.coreserver.calls.buildingservice.craft
{
    /// <summary>Makes a new item of a template in a free slot of an inventory, using up the ingredients.</summary>
    public class CallCraftItem : CallItem
    {
        public string TemplateId;
        public string InventoryId;
        public string ItemId;
        public int Quantity;
        public string[] Ingredients;
    }
}
