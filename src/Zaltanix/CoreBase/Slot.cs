namespace zaltanix.corebase
{
    /// <summary>A filled slot of an inventory: the item at a position.</summary>
    public class Slot
    {
        /// <summary>What the lookups give for a slot that is not there.</summary>
        public static readonly Slot NullSlot = new Slot();

        public int position;
        public string itemId;
    }
}
