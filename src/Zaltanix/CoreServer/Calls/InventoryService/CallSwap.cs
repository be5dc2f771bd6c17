namespace zaltanix.coreserver.calls.inventoryService
{
    /// <summary>Swaps what two slots of an inventory hold.</summary>
    public class CallSwap : CallItem
    {
        public string SourceInventoryId;
        public string SoruceSlotID;
        public string TargetSlotID;
    }
}
