// Stand-in for Unity's GameObject: a named node with components, active state, scene membership
// and the component look-ups; the lifecycle it triggers is run by UnityEngine.StandIn.Engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal SceneData sceneData;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            Engine.CreateGameObject(this, transformType);
            foreach (Type t in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(t);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy => !isDestroyed && activeSelfValue
            && (transform.parent == null ? sceneData == null || !sceneData.isPrefab : transform.parent.gameObject.activeInHierarchy);

        public Scene scene => new Scene(transform.root.gameObject.sceneData);

        /// <summary>
        /// Any string is stored here, whereas Unity throws when the tag is not in the project's tag
        /// list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored, whereas Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public void SetActive(bool value) => Engine.SetActive(this, value);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.Tree(this))
                if (includeInactive || go.activeInHierarchy)
                    found.AddRange(go.components.OfType<T>());
            return found.ToArray();
        }

        /// <summary>
        /// Inactive parents are searched too, unlike Unity's default, which returns components only
        /// from active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public bool CompareTag(string value) => tag == value;

        /// <summary>Finds an active GameObject by name, or by a path of names from a root.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject root in Engine.Roots())
            {
                if (!root.activeInHierarchy) continue;
                if (parts.Length > 1)
                {
                    if (root.name != parts[0]) continue;
                    Transform found = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                    continue;
                }
                GameObject match = Engine.Tree(root).FirstOrDefault(go => go.name == name && go.activeInHierarchy);
                if (match != null) return match;
            }
            return null;
        }
    }
}
