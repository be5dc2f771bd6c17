namespace zaltanix.coreserver.calls.inventoryService
{
    /// <summary>Takes a quantity of an item from an inventory; an item with none left is gone.</summary>
    public class CallRemove : CallItem
    {
        public string SourceInventoryId;
        public string ItemId;
        public int Quantity;
    }
}
