// Stand-in for Prime31's Etcetera plugin: the store review request and the local notifications are
// recorded (UnityEngine.StandIn.Device); the device keeps the notifications scheduled until cancelled.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace Prime31
{
    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title;
        public string subtitle;
        public string tickerText;
        public string extraData;
        public int requestCode = -1;
        public bool isGroupSummary;

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }
    }

    public static class EtceteraAndroid
    {
        static readonly Dictionary<int, AndroidNotificationConfiguration> _scheduled = new Dictionary<int, AndroidNotificationConfiguration>();
        static int _lastRequestCode;

        static EtceteraAndroid() => Engine.Resetting += () => _scheduled.Clear();

        /// <summary>The notifications the device holds now, by request code (not Prime31's).</summary>
        public static IReadOnlyDictionary<int, AndroidNotificationConfiguration> Scheduled => _scheduled;

        public static void openReviewPageInPlayStore(bool openInNewTask) => Device.Record("Prime31 EtceteraAndroid.openReviewPageInPlayStore");

        /// <summary>Schedules the notification; its request code, a new one when the configuration's is -1.</summary>
        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            int requestCode = config.requestCode == -1 ? ++_lastRequestCode : config.requestCode;
            _scheduled[requestCode] = config;
            Device.Record("Prime31 EtceteraAndroid.scheduleNotification #" + requestCode + " in " + config.secondsFromNow + "s: "
                + config.title + " / " + config.subtitle + " / " + config.tickerText + " (" + config.extraData + ")" + (config.isGroupSummary ? " group summary" : ""));
            return requestCode;
        }

        public static void cancelAllNotifications()
        {
            if (_scheduled.Count == 0) return;
            _scheduled.Clear();
            Device.Record("Prime31 EtceteraAndroid.cancelAllNotifications");
        }
    }
}
