// Stand-in for Unity's UnityEngine.EventSystems.EventTrigger: the inspector's calls for a UI
// object's pointer events (down, up, exit), e.g. a button that repeats while it is held.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
    }

    /// <summary>Runs the entries of each pointer event it receives, in order.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        [Serializable]
        public class TriggerEvent : Events.UnityEvent { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Run(EventTriggerType type)
        {
            foreach (Entry entry in triggers)
                if (entry.eventID == type) entry.callback.Invoke();
        }

        public void OnPointerDown(PointerEventData eventData) => Run(EventTriggerType.PointerDown);

        public void OnPointerUp(PointerEventData eventData) => Run(EventTriggerType.PointerUp);

        public void OnPointerExit(PointerEventData eventData) => Run(EventTriggerType.PointerExit);
    }
}
