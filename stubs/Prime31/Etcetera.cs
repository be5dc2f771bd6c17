// Stand-in for Prime31's Etcetera plugin: the store review request is recorded (UnityEngine.StandIn.Device).
using UnityEngine.StandIn;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        public static void openReviewPageInPlayStore(bool openInNewTask) => Device.Record("Prime31 EtceteraAndroid.openReviewPageInPlayStore");
    }
}
