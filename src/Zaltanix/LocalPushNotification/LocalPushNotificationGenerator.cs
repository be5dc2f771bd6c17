using UnityEngine;

namespace zaltanix.localpushnotification
{
    /// <summary>Makes the local notifications a part of the game wants shown while the game is away; none by default.</summary>
    public class LocalPushNotificationGenerator : MonoBehaviour
    {
        public virtual PendingNotification[] GenerateNotifications()
        {
            return new PendingNotification[0];
        }
    }
}
