namespace Zaltanix.Core.Analytics
{
    /// <summary>An amount of a resource the player got (Addition) or spent (Subtraction), and on what.</summary>
    public class ResourceEvent : AnalyticsEvent
    {
        public enum EType
        {
            Addition,
            Subtraction,
            /// <summary>The idle game's name for a subtraction.</summary>
            Substraction = Subtraction,
        }

        public ResourceEvent(EType type, string itemType, string itemId, int amount, string resourceId)
        {
            Type = type;
            ItemType = itemType;
            ItemId = itemId;
            Amount = amount;
            ResourceId = resourceId;
        }

        public EType Type { get; }
        public string ItemType { get; }
        public string ItemId { get; }
        public int Amount { get; }
        public string ResourceId { get; }
    }
}
