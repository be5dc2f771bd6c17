namespace Zaltanix.Core.Analytics
{
    /// <summary>A purchase: what was bought, for how much of which currency, and the store's receipt (null when none).</summary>
    public class BusinessEvent : AnalyticsEvent
    {
        public BusinessEvent(string itemType, string itemId, float amount, string cartType, string currency, string receipt)
        {
            ItemType = itemType;
            ItemId = itemId;
            Amount = amount;
            CartType = cartType;
            Currency = currency;
            Receipt = receipt;
        }

        public string ItemType { get; }
        public string ItemId { get; }
        public float Amount { get; }
        public string CartType { get; }
        public string Currency { get; }
        public string Receipt { get; }
    }
}
