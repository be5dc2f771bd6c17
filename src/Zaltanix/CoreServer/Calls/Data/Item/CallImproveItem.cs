namespace zaltanix.coreserver.calls.data.item
{
    /// <summary>Raises an item's level by one, using up the ingredients.</summary>
    public class CallImproveItem : CallItem
    {
        public string DynamicItemId;
        public string[] Ingredients;
    }
}
