using Prime31;
using UnityEngine;

namespace zaltanix.localpushnotification
{
    /// <summary>
    /// When the game goes to the background or quits, asks its generators for their notifications
    /// and hands them to the device; when the game comes back, takes them off the device again.
    /// </summary>
    public class LocalPushNotificationController : MonoBehaviour
    {
        [SerializeField] private LocalPushNotificationGenerator[] _generators = new LocalPushNotificationGenerator[0];

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                Schedule();
            }
            else
            {
                EtceteraAndroid.cancelAllNotifications();
            }
        }

        private void OnApplicationQuit()
        {
            Schedule();
        }

        private void Schedule()
        {
            EtceteraAndroid.cancelAllNotifications();
            foreach (LocalPushNotificationGenerator generator in _generators)
            {
                if (generator == null)
                {
                    continue;
                }
                foreach (PendingNotification notification in generator.GenerateNotifications())
                {
                    EtceteraAndroid.scheduleNotification(new AndroidNotificationConfiguration(notification.secondsFromNow,
                        notification.title, notification.subtitle, notification.tickerText)
                    {
                        extraData = notification.extraData,
                        requestCode = notification.requestCode,
                        isGroupSummary = notification.isGroupSummary,
                    });
                }
            }
        }
    }
}
