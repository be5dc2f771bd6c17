// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent, whose Invoke runs the calls set
// in the inspector (persistent, kept by Instantiate) and then the listeners added in code.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        // The inspector's calls: a target object and a method name, remapped to the clone by Instantiate
        // (not private, so that the copy of a subclass such as Button.ButtonClickedEvent sees it).
        [SerializeField] internal List<StandIn.PersistentCall> m_PersistentCalls = new List<StandIn.PersistentCall>();

        // The calls added in code; a delegate, so Instantiate does not copy it, as in Unity.
        UnityAction _listeners;

        internal List<StandIn.PersistentCall> persistentCalls => m_PersistentCalls ?? (m_PersistentCalls = new List<StandIn.PersistentCall>());

        public void AddListener(UnityAction call) => _listeners += call;

        public void RemoveListener(UnityAction call) => _listeners -= call;

        /// <summary>Drops the listeners added in code; the inspector's calls stay.</summary>
        public void RemoveAllListeners() => _listeners = null;

        public void Invoke()
        {
            foreach (StandIn.PersistentCall call in persistentCalls.ToArray()) call.Invoke();
            _listeners?.Invoke();
        }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>A call set in the inspector: a method of an object, with no arguments (not a Unity class).</summary>
    [Serializable]
    public sealed class PersistentCall
    {
        public Object target;
        public string methodName;

        internal void Invoke()
        {
            if (target == null) return;
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method == null)
            {
                Debug.LogError("UnityEvent: " + target.GetType().Name + " has no method " + methodName + "()");
                return;
            }
            try { method.Invoke(target, null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        /// <summary>Adds a call as the inspector would, e.g. a Button's onClick to MainMenu.OnShopButtonClick.</summary>
        public static void Add(Events.UnityEvent unityEvent, Object target, string methodName) =>
            unityEvent.persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
    }
}
