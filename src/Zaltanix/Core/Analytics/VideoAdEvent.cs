namespace Zaltanix.Core.Analytics
{
    /// <summary>What happened with a rewarded video, with the ad network and the placement when known (null otherwise).</summary>
    public class VideoAdEvent : AnalyticsEvent
    {
        public enum VIDEO_AD_EVENT_ACTION
        {
            GoldBirdFail,
        }

        public VideoAdEvent(VIDEO_AD_EVENT_ACTION action, string network, string placement)
        {
            Action = action;
            Network = network;
            Placement = placement;
        }

        public VIDEO_AD_EVENT_ACTION Action { get; }
        public string Network { get; }
        public string Placement { get; }
    }
}
