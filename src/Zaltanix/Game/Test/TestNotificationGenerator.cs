/*
 * Local push generator that returns two fixed notifications for testing.
 */
using zaltanix.localpushnotification;
using UnityEngine;

namespace zaltanix.game.Test
{
    public class TestNotificationGenerator : LocalPushNotificationGenerator
    {
        public override PendingNotification[] GenerateNotifications()
        {
            Debug.Log("#LocalPush# Generating test notifications.");
            // Generate two test notifications.
            PendingNotification[] notifications = new PendingNotification[2];

            for (int i = 0; i < notifications.Length; i++)
            {
                // Each string gets the loop index as a suffix, so i = 0 yields TITLE_0 and
                // SUBTITLE_0; the fifth argument is 5 for the first notification and 10 for the
                // second.
                PendingNotification notification = new PendingNotification("TITLE_" + i, "SUBTITLE_" + i, "DESCRIPTION_" + i, "TEST_" + i, 5 * (i + 1), -1, false);
                notifications[i] = notification;
            }

            return notifications;
        }
    }
}
