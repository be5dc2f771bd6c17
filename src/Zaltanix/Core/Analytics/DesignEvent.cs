using System.Collections.Generic;

namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// A game design event: its id, an optional sub-id (null when none) and categories, which make
    /// up the event's name, and a value (0 when it carries none).
    /// </summary>
    public class DesignEvent : AnalyticsEvent
    {
        public DesignEvent(string eventId, string subId, List<string> categories, float value)
        {
            EventId = eventId;
            SubId = subId;
            Categories = categories ?? new List<string>();
            Value = value;
        }

        public string EventId { get; }
        public string SubId { get; }
        public List<string> Categories { get; }
        public float Value { get; }
    }
}
