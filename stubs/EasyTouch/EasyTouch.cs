// Stand-in for HedgehogTeam's EasyTouch: its static touch events and their Gesture, raised by a
// program's tap or hold on a GameObject (EasyTouch.RaiseSimpleTap, EasyTouch.RaiseHold).
using UnityEngine;
using UnityEngine.StandIn;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public int fingerIndex;
        public Vector2 position;
    }

    public static class EasyTouch
    {
        public delegate void TouchDownHandler(Gesture gesture);

        public delegate void TouchUpHandler(Gesture gesture);

        public delegate void SimpleTapHandler(Gesture gesture);

        public static event TouchDownHandler On_TouchDown;

        public static event TouchUpHandler On_TouchUp;

        public static event SimpleTapHandler On_SimpleTap;

        /// <summary>A new start of the program drops the handlers of the one before, as a new player's statics do.</summary>
        static EasyTouch()
        {
            Engine.Resetting += () =>
            {
                On_TouchDown = null;
                On_TouchUp = null;
                On_SimpleTap = null;
            };
        }

        /// <summary>A short touch of one finger on a GameObject (not EasyTouch's own method): On_TouchDown,
        /// On_TouchUp and On_SimpleTap, with UnityEngine.StandIn.Pointer on the target, so that the game's
        /// ray from the touch position hits it.</summary>
        public static void RaiseSimpleTap(GameObject target)
        {
            Pointer.Touch(target, () =>
            {
                Gesture gesture = new Gesture { fingerIndex = 0, position = Pointer.Position };
                On_TouchDown?.Invoke(gesture);
                On_TouchUp?.Invoke(gesture);
                On_SimpleTap?.Invoke(gesture);
            });
        }

        /// <summary>A finger held on a GameObject for some seconds of game time (not EasyTouch's own method):
        /// On_TouchDown each frame while it is down, as EasyTouch raises it, then On_TouchUp; no tap.</summary>
        public static void RaiseHold(GameObject target, float seconds)
        {
            Pointer.Touch(target, () =>
            {
                Gesture gesture = new Gesture { fingerIndex = 0, position = Pointer.Position };
                for (float held = 0; held < seconds - Engine.FrameTime / 2; held += Engine.FrameTime)
                {
                    On_TouchDown?.Invoke(gesture);
                    Engine.Step();
                }
                On_TouchUp?.Invoke(gesture);
            });
        }
    }
}
