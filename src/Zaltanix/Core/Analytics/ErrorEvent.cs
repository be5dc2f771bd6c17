namespace Zaltanix.Core.Analytics
{
    /// <summary>Something that went wrong (or is worth telling) in the game, with how serious it is.</summary>
    public class ErrorEvent : AnalyticsEvent
    {
        public enum ESeverity
        {
            Debug,
            Info,
            Warning,
            Error,
            Critical,
        }

        public ErrorEvent(string eventId, ESeverity severity, string message)
        {
            EventId = eventId;
            Severity = severity;
            Message = message;
        }

        public string EventId { get; }
        public ESeverity Severity { get; }
        public string Message { get; }
    }
}
