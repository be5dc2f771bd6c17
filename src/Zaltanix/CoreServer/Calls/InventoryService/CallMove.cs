namespace zaltanix.coreserver.calls.inventoryService
{
    /// <summary>Moves the item of a slot into an empty slot of another (or the same) inventory.</summary>
    public class CallMove : CallItem
    {
        public string SourceInventoryId;
        public string SoruceSlotID;
        public string TargetInventoryId;
        public string TargetSlotID;
    }
}
