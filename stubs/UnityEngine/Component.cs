// Stand-in for Unity's Component, Behaviour, MonoBehaviour and Transform. The messages (Awake,
// OnEnable, Start, Update, ...) are found by reflection and called by UnityEngine.StandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;

        public Transform transform => owner?.transform;

        public override string name { get => owner?.name; set { if (owner != null) owner.name = value; } }

        public string tag { get => owner.tag; set => owner.tag = value; }

        public T GetComponent<T>() => owner.GetComponent<T>();

        public Component GetComponent(Type type) => owner.GetComponent(type);

        public T[] GetComponents<T>() => owner.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        public bool CompareTag(string value) => owner.CompareTag(value);

        /// <summary>Calls the method on every behaviour of the (active) GameObject that has it.</summary>
        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!owner.activeInHierarchy) return;
            // The options argument is ignored here, so a method that no behaviour has is skipped
            // silently. In Unity, RequireReceiver logs an error when nothing receives the message.
            foreach (MonoBehaviour b in owner.components.OfType<MonoBehaviour>().ToList()) Engine.Send(b, methodName);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled { get => enabledValue; set => Engine.SetEnabled(this, value); }

        public bool isActiveAndEnabled => enabledValue && owner != null && owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnableCalled, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        /// <summary>Starts the coroutine that a method of this behaviour, named and without parameters, returns.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            System.Reflection.MethodInfo method = null;
            for (Type t = GetType(); t != null && method == null; t = t.BaseType)
                method = t.GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);

        public void StopAllCoroutines() => Engine.StopAllCoroutines(this);

        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            // The parent's offset is simply added, ignoring the parent's rotation and scale. In
            // Unity, the parent's rotation and scale are applied to localPosition.
            get => parentValue == null ? localPosition : parentValue.position + localPosition;
            set => localPosition = parentValue == null ? value : value - parentValue.position;
        }

        public Quaternion rotation
        {
            get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
            set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        /// <summary>The direction the object faces: its rotation applied to world forward.</summary>
        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>A world point in this object's space, as the stand-in places children: by offset only.</summary>
        public Vector3 InverseTransformPoint(Vector3 position) => position - this.position;

        /// <summary>Turns the object by Euler angles about its own axes.</summary>
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public Transform parent { get => parentValue; set => SetParent(value); }

        public Transform root => parentValue == null ? this : parentValue.root;

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            Engine.Reparent(this, newParent);
            // Only the world position is kept. In Unity, worldPositionStays also keeps the world
            // rotation and scale.
            if (worldPositionStays) position = world;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(Math.Max(0, Math.Min(index, parentValue.children.Count)), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Finds a child, active or not, by name or by a path of names.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }
}
