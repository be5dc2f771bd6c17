// Stand-in for Unity's UnityEngine.Object: names, Unity's "destroyed equals null" rule, Instantiate,
// Destroy and the FindObjectOfType look-ups, run by UnityEngine.StandIn.Engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int _lastId;
        readonly int _id = ++_lastId;
        string _name;
        internal bool isDestroyed;

        public virtual string name { get => _name; set => _name = value; }

        public int GetInstanceID() => _id;

        /// <summary>
        /// The type's short name is used, whereas Unity prints the full name with its namespace, as
        /// in (UnityEngine.GameObject).
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public override bool Equals(object other) => this == other as Object;

        public override int GetHashCode() => _id;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.isDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            return IsNull(a) && IsNull(b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Instantiate(original, parent, null);
        }

        public static void Destroy(Object obj) => Engine.Destroy(obj, 0);

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target) => Engine.DontDestroyOnLoad(target);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T self) found.Add(self);
                foreach (Component c in go.components)
                    if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs, unlike Unity, which also calls Awake and OnEnable on the new
        /// instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }
}
