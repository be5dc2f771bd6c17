// Stand-in for the IronSource ads SDK: the integration check is recorded (UnityEngine.StandIn.Device);
// a rewarded video is always available and ends as the program says (IronSource.EndVideo): watched
// (rewarded, then closed) or skipped (closed only).
using System;
using UnityEngine.StandIn;

public class IronSource
{
    static string _showing;
    static bool? _nextEnd;

    static IronSource() => Engine.Resetting += () => { _showing = null; _nextEnd = null; };

    public static IronSource Agent { get; } = new IronSource();

    public void validateIntegration() => Device.Record("IronSource validateIntegration");

    public bool isRewardedVideoAvailable() => _showing == null;

    public void showRewardedVideo(string placementName)
    {
        _showing = placementName;
        Device.Record("IronSource showRewardedVideo " + placementName);
        if (_nextEnd is bool watched) Engine.Await(System.Threading.Tasks.Task.CompletedTask, () => EndVideo(watched));
    }

    /// <summary>Ends the video on screen as watched or skipped; with none on screen, the next one ends so (not IronSource's).</summary>
    public static void EndVideo(bool watched)
    {
        if (_showing == null)
        {
            _nextEnd = watched;
            return;
        }
        string placement = _showing;
        _showing = null;
        _nextEnd = null;
        Device.Record("IronSource video " + (watched ? "watched" : "skipped") + " " + placement);
        if (watched) IronSourceEvents.onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement(placement));
        IronSourceEvents.onRewardedVideoAdClosedEvent?.Invoke();
    }
}

public class IronSourcePlacement
{
    readonly string _name;
    public IronSourcePlacement(string name) { _name = name; }
    public string getPlacementName() => _name;
}

public static class IronSourceEvents
{
    public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static Action onRewardedVideoAdClosedEvent;

    static IronSourceEvents() => Engine.Resetting += () =>
    {
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdClosedEvent = null;
    };
}
