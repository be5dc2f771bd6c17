namespace Zaltanix.Core.Analytics
{
    /// <summary>Sends the game's analytics events to an analytics service.</summary>
    public interface IAnalyticsProvider
    {
        /// <summary>Sends the event; false when the service does not take it (a field it refuses, or an event it has no form for).</summary>
        bool SendEvent(AnalyticsEvent analyticsEvent);
    }
}
