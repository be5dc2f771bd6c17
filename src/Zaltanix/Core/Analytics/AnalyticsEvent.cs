namespace Zaltanix.Core.Analytics
{
    /// <summary>An event an analytics provider sends.</summary>
    public abstract class AnalyticsEvent
    {
    }
}
