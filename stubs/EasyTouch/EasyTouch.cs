// Stand-in for HedgehogTeam's EasyTouch: its static touch events and their Gesture, raised by a
// program's tap on a GameObject (EasyTouch.RaiseSimpleTap).
using UnityEngine;
using UnityEngine.StandIn;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public int fingerIndex;
        public Vector2 position;
        public GameObject pickedObject;
    }

    public static class EasyTouch
    {
        public delegate void TouchDownHandler(Gesture gesture);

        public delegate void TouchUpHandler(Gesture gesture);

        public delegate void SimpleTapHandler(Gesture gesture);

        public static event TouchDownHandler On_TouchDown;

        public static event TouchUpHandler On_TouchUp;

        public static event SimpleTapHandler On_SimpleTap;

        /// <summary>A short touch of one finger on a GameObject (not EasyTouch's own method): On_TouchDown,
        /// On_TouchUp and On_SimpleTap, with UnityEngine.StandIn.Pointer on the target, so that the game's
        /// ray from the touch position hits it.</summary>
        public static void RaiseSimpleTap(GameObject target)
        {
            Pointer.Touch(target, () =>
            {
                Gesture gesture = new Gesture { fingerIndex = 0, position = Pointer.Position, pickedObject = target };
                On_TouchDown?.Invoke(gesture);
                On_TouchUp?.Invoke(gesture);
                On_SimpleTap?.Invoke(gesture);
            });
        }
    }
}
