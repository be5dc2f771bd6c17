// Stand-in for Unity's UnityEngine.EventSystems, and the program's finger, UnityEngine.StandIn.Pointer,
// which touches a GameObject where the game's hit tests find it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }

    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    /// <summary>Turns the pointer's touches into UI events; the event system's module gets each touch.</summary>
    public abstract class BaseInputModule : MonoBehaviour
    {
        public abstract void Process();
    }

    public class StandaloneInputModule : BaseInputModule
    {
        /// <summary>Sends the touch to the UI object under the pointer.</summary>
        public override void Process() => StandIn.Pointer.Dispatch();
    }

    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> _enabled = new List<EventSystem>();

        /// <summary>The first enabled event system, as in Unity.</summary>
        public static EventSystem current => _enabled.FirstOrDefault();

        void OnEnable() => _enabled.Add(this);

        void OnDisable() => _enabled.Remove(this);

        /// <summary>The UI object under the pointer: the one that StandIn.Pointer is on, when it is a UI object (it has a RectTransform).</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            GameObject over = StandIn.Pointer.Over;
            if (over != null && over.activeInHierarchy && over.transform is RectTransform && (eventData.position - StandIn.Pointer.Position).magnitude < 0.5f)
                raycastResults.Add(new RaycastResult { gameObject = over });
        }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>
    /// The program's finger (not a Unity class). A touch is on a GameObject: while it lasts,
    /// <see cref="Over"/> is that object and <see cref="Position"/> its screen point; the stand-ins of
    /// Camera.ScreenPointToRay, Physics.Raycast and EventSystem.RaycastAll see the object there, so
    /// the game's own hit tests find it. <see cref="Click"/> clicks a UI object; EasyTouch's
    /// RaiseSimpleTap taps a world object through <see cref="Touch"/>.
    /// </summary>
    public static class Pointer
    {
        public static GameObject Over { get; private set; }

        public static Vector2 Position { get; private set; }

        /// <summary>The screen point of an object: a UI object's position, else its projection by Camera.main, else the screen's centre.</summary>
        public static Vector2 ScreenPoint(GameObject target)
        {
            if (target.transform is RectTransform) return target.transform.position;
            Camera camera = Camera.main;
            return camera != null ? camera.ToScreen(target.transform.position) : new Vector2(Screen.width / 2f, Screen.height / 2f);
        }

        /// <summary>Runs an action with the pointer on an object.</summary>
        public static void Touch(GameObject target, Action during)
        {
            GameObject before = Over;
            Vector2 beforePosition = Position;
            Over = target;
            Position = ScreenPoint(target);
            try { during(); }
            finally
            {
                Over = before;
                Position = beforePosition;
            }
        }

        /// <summary>
        /// A click on a UI object as the input module sends it: enter and exit to the active handlers of
        /// every object upwards; down, up and click each to those of the nearest object upwards that has
        /// one. Returns whether an object took the click (a Button runs its onClick then).
        /// </summary>
        public static bool Click(GameObject target)
        {
            _clicked = false;
            Touch(target, () =>
            {
                BaseInputModule module = EventSystem.current?.GetComponent<BaseInputModule>();
                if (module != null && module.isActiveAndEnabled) module.Process();
                else Dispatch();
            });
            return _clicked;
        }

        static bool _clicked;
        static float _holdSeconds;

        /// <summary>A finger held on a UI object for some seconds of game time, then lifted: a click that the object's handlers see pressed meanwhile.</summary>
        public static bool Hold(GameObject target, float seconds)
        {
            _holdSeconds = seconds;
            try { return Click(target); }
            finally { _holdSeconds = 0f; }
        }

        /// <summary>What the input module does with a touch: the UI events to the object under the pointer.</summary>
        public static void Dispatch()
        {
            GameObject target = Over;
            if (target == null) return;
            {
                PointerEventData data = new PointerEventData(EventSystem.current) { position = Position };
                List<GameObject> path = new List<GameObject>();
                for (Transform t = target.transform; t != null; t = t.parent) path.Add(t.gameObject);
                GameObject down = Nearest<IPointerDownHandler>(path);
                GameObject click = Nearest<IPointerClickHandler>(path);
                GameObject press = down ?? click;

                foreach (GameObject go in path) Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
                if (down != null) Send<IPointerDownHandler>(down, h => h.OnPointerDown(data));
                if (_holdSeconds > 0f) Engine.Run(_holdSeconds);
                if (press != null) Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
                if (click != null && click == press)
                {
                    Send<IPointerClickHandler>(click, h => h.OnPointerClick(data));
                    _clicked = true;
                }
                foreach (GameObject go in path) Send<IPointerExitHandler>(go, h => h.OnPointerExit(data));
            }
        }

        static IEnumerable<T> Handlers<T>(GameObject go) =>
            go.components.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();

        static GameObject Nearest<T>(List<GameObject> path) => path.FirstOrDefault(go => Handlers<T>(go).Any());

        static void Send<T>(GameObject go, Action<T> call)
        {
            foreach (T handler in Handlers<T>(go)) call(handler);
        }
    }
}
