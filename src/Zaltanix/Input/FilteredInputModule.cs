using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace zaltanix.input
{
    /// <summary>
    /// The input module that a tutorial filters: while clickableObject names an object, only a
    /// touch on that object (or inside it) goes through, and onTouchHandled hears of it; any other
    /// touch is dropped and onTouchUnhandled hears of it. The objects in
    /// clickableWithoutCallbackObjects also take touches, silently.
    /// </summary>
    public class FilteredInputModule : StandaloneInputModule
    {
        public delegate void OnTouchHandled();

        public delegate void OnTouchUnhandled();

        [System.NonSerialized] public string clickableObject;
        public string[] clickableWithoutCallbackObjects;
        public OnTouchHandled onTouchHandled;
        public OnTouchUnhandled onTouchUnhandled;

        public bool isFilterEnabled => clickableObject != null;

        public override void Process()
        {
            if (!isFilterEnabled)
            {
                base.Process();
                return;
            }

            List<RaycastResult> hits = new List<RaycastResult>();
            EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = Input.mousePosition }, hits);
            GameObject touched = hits.Select(hit => hit.gameObject).FirstOrDefault();
            if (IsNamed(touched, clickableObject))
            {
                base.Process();
                onTouchHandled?.Invoke();
            }
            else if (clickableWithoutCallbackObjects != null && clickableWithoutCallbackObjects.Any(name => IsNamed(touched, name)))
            {
                base.Process();
            }
            else
            {
                onTouchUnhandled?.Invoke();
            }
        }

        /// <summary>Whether the object, or one it is inside, has the name.</summary>
        private static bool IsNamed(GameObject touched, string name)
        {
            for (Transform t = touched != null ? touched.transform : null; t != null; t = t.parent)
            {
                if (t.name == name)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
