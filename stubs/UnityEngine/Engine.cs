// Stand-in for the Unity engine's player loop (not a Unity class): it keeps the loaded scenes and
// their objects, and runs each frame as Unity does: Awake/OnEnable on activation, then Start,
// FixedUpdate (one physics step a frame), Update, Invoke, coroutines, tweens, LateUpdate, the
// cameras' rendering and the end-of-frame destroys, on a game clock that
// advances a fixed step a frame without sleeping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    /// <summary>A running coroutine: a stack of iterators and what the top one waits for.</summary>
    internal sealed class Routine
    {
        public MonoBehaviour owner;
        public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        public object wait;
        public float resumeAt;
        public int steppedFrame = -1;
        public bool done;
    }

    public static class Engine
    {
        /// <summary>Seconds of game time a frame.</summary>
        public const float FrameTime = 0.05f;

        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData activeScene;
        static SceneData _dontDestroy;
        static readonly SceneData _prefabs = new SceneData { name = "Prefabs", isPrefab = true };
        static SceneData _loading;
        static int _suspended;
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<Routine> _routines = new List<Routine>();
        static readonly List<(MonoBehaviour owner, string method, float due)> _invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object target, float due)> _destroys = new List<(Object, float)>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> _loads = new List<(string, LoadSceneMode, AsyncOperation)>();
        static readonly List<(string name, Action build)> _builders = new List<(string, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, int> _orders = new Dictionary<Type, int>();
        static readonly List<(System.Threading.Tasks.Task work, Action done)> _inFlight = new List<(System.Threading.Tasks.Task, Action)>();

        /// <summary>Runs once a frame after the coroutines: the tween and UI stand-ins hook in here.</summary>
        public static event Action FrameTick;

        /// <summary>Runs when the engine is reset, so that other stand-ins drop their static state.</summary>
        public static event Action Resetting;

        static double _startUnixTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;

        /// <summary>The world's unix time on the game clock: the real time of the engine's start plus the game time since.</summary>
        public static double GameUnixTime => _startUnixTime + Time.unscaledTime;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Registers a scene that the program builds in code; its build index is the order of registration.</summary>
        public static void RegisterScene(string name, Action build) => _builders.Add((name, build));

        /// <summary>Loads a registered scene at once, as the engine does with the first scene.</summary>
        public static void LoadSceneNow(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Load(name, mode, new AsyncOperation());
        }

        /// <summary>Drops every scene, object and registered scene, and restarts the game's clock (not the world's).</summary>
        public static void Reset()
        {
            foreach (GameObject root in Roots().ToList()) DestroyNow(root);
            Resetting?.Invoke();
            Resources.registered.Clear();
            PlayerPrefs.Reload();
            scenes.Clear();
            _prefabs.roots.Clear();
            _builders.Clear();
            _behaviours.Clear();
            _version++;
            _routines.Clear();
            _invokes.Clear();
            _destroys.Clear();
            _loads.Clear();
            _inFlight.Clear();
            activeScene = _dontDestroy = _loading = null;
            _suspended = 0;
            QuitRequested = false;
            // The world's clock never goes back: a game started again in the same process starts at
            // the later of the real time and where the last game's clock was.
            double last = GameUnixTime;
            Time.Reset();
            _startUnixTime = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0, last);
            Application.targetFrameRate = -1;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Screen.SetResolution(1080, 1920, true);
        }

        /// <summary>Application.Quit: the active behaviours hear OnApplicationQuit, once, and the run ends.</summary>
        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            // Only OnApplicationQuit is sent here and nothing is disabled or destroyed, whereas
            // Unity goes on to tear the scenes down on quitting, with OnDisable and OnDestroy.
            foreach (MonoBehaviour b in Ordered())
                if (!b.isDestroyed && b.isActiveAndEnabled) Send(b, "OnApplicationQuit");
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - FrameTime / 2;
            while (Time.unscaledTime < end && !QuitRequested) Step();
        }

        /// <summary>
        /// The app in the background for some seconds (not Unity's): the active behaviours hear
        /// OnApplicationPause(true) and a frame runs; then the clock moves on with no frame, as a
        /// suspended app runs none; then they hear OnApplicationPause(false) and a frame runs.
        /// </summary>
        public static void Pause(float seconds)
        {
            SendPause(true);
            Step();
            Time.Advance(seconds);
            SendPause(false);
            Step();
        }

        static void SendPause(bool paused)
        {
            foreach (MonoBehaviour b in Ordered().ToList())
            {
                if (b.isDestroyed || !b.isActiveAndEnabled) continue;
                MethodInfo method = null;
                for (Type t = b.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethod("OnApplicationPause", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(bool) }, null);
                try
                {
                    if (method?.Invoke(b, new object[] { paused }) is IEnumerator routine) StartCoroutine(b, routine);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        /// <summary>Runs one frame in which the key reads as pressed down.</summary>
        public static void PressKey(string name)
        {
            Input.keyDown = name;
            try { Step(); }
            finally { Input.keyDown = null; }
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            foreach (var request in _inFlight.ToList())
            {
                _inFlight.Remove(request);
                // This blocks until the work ends, so a request always completes before the next
                // frame's clock moves, while in Unity a frame never waits on a web request and one
                // can span many frames; a failed task is swallowed here and done still runs.
                try { request.work.Wait(); }
                catch (AggregateException) { }
                request.done();
            }
            Time.Advance(FrameTime);
            foreach (var load in _loads.ToList())
            {
                _loads.Remove(load);
                Load(load.name, load.mode, load.op);
            }

            foreach (MonoBehaviour b in Ordered())
                if (!b.started && !b.isDestroyed && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            foreach (MonoBehaviour b in Ordered())
                if (b.started && !b.isDestroyed && b.isActiveAndEnabled) Send(b, "FixedUpdate");
            foreach (MonoBehaviour b in Ordered())
                if (b.started && !b.isDestroyed && b.isActiveAndEnabled) Send(b, "Update");

            foreach (var call in _invokes.Where(i => i.due <= Time.time).ToList())
            {
                _invokes.Remove(call);
                // A method name the owner lacks is skipped silently, whereas Unity logs an error
                // that the invoked method couldn't be called.
                if (call.owner) Send(call.owner, call.method);
            }

            ResumeRoutines(false);
            FrameTick?.Invoke();
            foreach (MonoBehaviour b in Ordered())
                if (b.started && !b.isDestroyed && b.isActiveAndEnabled) Send(b, "LateUpdate");
            Camera.RenderAll();
            ResumeRoutines(true);

            foreach (var d in _destroys.Where(d => d.due <= Time.time).ToList())
            {
                _destroys.Remove(d);
                DestroyNow(d.target);
            }
        }

        /// <summary>Work outside the engine, such as a web request: the next frame waits for it, then runs done.</summary>
        internal static void Await(System.Threading.Tasks.Task work, Action done) => _inFlight.Add((work, done));

        // ---- scenes ----

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            _loads.Add((name, mode, op));
            return op;
        }

        static void Load(string name, LoadSceneMode mode, AsyncOperation op)
        {
            int index = _builders.FindIndex(b => b.name == name);
            // An unknown scene name throws here, whereas Unity logs an error and loads nothing.
            if (index < 0) throw new ArgumentException("Scene '" + name + "' is not registered");
            if (mode == LoadSceneMode.Single)
                foreach (SceneData s in scenes.ToList()) Unload(s);

            SceneData scene = new SceneData { name = name, buildIndex = index };
            scenes.Add(scene);
            if (activeScene == null || mode == LoadSceneMode.Single) activeScene = scene;
            Suspended(() =>
            {
                SceneData before = _loading;
                _loading = scene;
                try { _builders[index].build(); }
                finally { _loading = before; }
            });
            scene.isLoaded = true;
            foreach (GameObject root in scene.roots.ToList()) Awaken(root);
            op.Finish();
        }

        internal static AsyncOperation Unload(SceneData scene)
        {
            AsyncOperation op = new AsyncOperation();
            if (scene != null)
            {
                // Unloading runs at once and the returned operation is already done, whereas
                // Unity's asynchronous unload finishes on a later frame.
                foreach (GameObject root in scene.roots.ToList()) DestroyNow(root);
                scene.isLoaded = false;
                scenes.Remove(scene);
                if (activeScene == scene) activeScene = scenes.FirstOrDefault();
                SceneManager.Unloaded(scene);
            }
            op.Finish();
            return op;
        }

        public static IEnumerable<GameObject> Roots()
        {
            foreach (SceneData s in scenes)
                foreach (GameObject root in s.roots.ToList()) yield return root;
            if (_dontDestroy != null)
                foreach (GameObject root in _dontDestroy.roots.ToList()) yield return root;
        }

        /// <summary>A GameObject and all below it, depth first.</summary>
        public static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                foreach (GameObject below in Tree(child.gameObject)) yield return below;
        }

        internal static IEnumerable<GameObject> AllGameObjects() => Roots().SelectMany(Tree);

        /// <summary>Moves a root object out of the scenes into the prefabs, which never run and are cloned by Instantiate.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.sceneData?.roots.Remove(go);
            go.sceneData = _prefabs;
            _prefabs.roots.Add(go);
            return go;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = (target as GameObject) ?? (target as Component)?.gameObject;
            if (go == null) return;
            go = go.transform.root.gameObject;
            if (_dontDestroy == null) _dontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
            go.sceneData?.roots.Remove(go);
            go.sceneData = _dontDestroy;
            _dontDestroy.roots.Add(go);
        }

        // ---- objects and lifecycle ----

        /// <summary>Runs an action with Awake/OnEnable held back, as while a scene or a prefab is being loaded.</summary>
        public static void Suspended(Action action)
        {
            _suspended++;
            try { action(); }
            finally { _suspended--; }
        }

        /// <summary>Calls Awake and OnEnable on the active behaviours below an object that have not had them yet.</summary>
        public static void Awaken(GameObject go)
        {
            if (_suspended > 0) return;
            foreach (MonoBehaviour b in Tree(go).SelectMany(g => g.components.OfType<MonoBehaviour>()).OrderBy(Order).ToList())
                Awaken(b);
        }

        static void Awaken(MonoBehaviour b)
        {
            if (b.isDestroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabledValue && !b.onEnableCalled && b.gameObject.activeInHierarchy)
            {
                b.onEnableCalled = true;
                Send(b, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            Send(b, "OnDisable");
        }

        internal static void CreateGameObject(GameObject go, Type transformType)
        {
            Transform t = (Transform)Activator.CreateInstance(transformType, true);
            t.owner = go;
            go.components.Add(t);
            SceneData scene = _loading ?? activeScene;
            if (scene == null)
            {
                scene = new SceneData { name = "Untitled", isLoaded = true };
                scenes.Add(scene);
                activeScene = scene;
            }
            go.sceneData = scene;
            scene.roots.Add(go);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Copy.InitSerialized(c);
            c.owner = go;
            go.components.Add(c);
            if (c is MonoBehaviour b)
            {
                _behaviours.Add(b);
                _version++;
                if (_suspended == 0) Awaken(b);
            }
            return c;
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfValue == value) return;
            ChangeActivity(go, () => go.activeSelfValue = value);
        }

        internal static void Reparent(Transform t, Transform parent)
        {
            GameObject go = t.gameObject;
            ChangeActivity(go, () =>
            {
                if (t.parentValue != null) t.parentValue.children.Remove(t);
                else go.sceneData?.roots.Remove(go);
                t.parentValue = parent;
                if (parent != null)
                {
                    parent.children.Add(t);
                    go.sceneData = null;
                }
                else
                {
                    // An object taken off its parent joins the scene being loaded, else the active
                    // one, whereas in Unity it stays in the scene it was already in.
                    go.sceneData = _loading ?? activeScene;
                    go.sceneData.roots.Add(go);
                }
            });
        }

        static void ChangeActivity(GameObject go, Action change)
        {
            List<GameObject> tree = Tree(go).ToList();
            List<bool> before = tree.Select(g => g.activeInHierarchy).ToList();
            change();
            if (_suspended > 0) return;
            for (int i = 0; i < tree.Count; i++)
            {
                if (before[i] && !tree[i].activeInHierarchy)
                {
                    foreach (MonoBehaviour b in tree[i].components.OfType<MonoBehaviour>().ToList())
                    {
                        Disable(b);
                        StopAllCoroutines(b);
                    }
                }
            }
            foreach (MonoBehaviour b in tree.Where((g, i) => !before[i] && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).OrderBy(Order).ToList())
                Awaken(b);
        }

        internal static void SetEnabled(Behaviour behaviour, bool value)
        {
            if (behaviour.enabledValue == value) return;
            behaviour.enabledValue = value;
            if (!(behaviour is MonoBehaviour b) || _suspended > 0) return;
            if (value) Awaken(b);
            else Disable(b);
        }

        internal static void Destroy(Object target, float delay)
        {
            if (target != null) _destroys.Add((target, Time.time + delay));
        }

        public static void DestroyNow(Object target)
        {
            if (target == null) return;
            if (target is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.owner.components.Remove(c);
                return;
            }
            GameObject go = (target as GameObject) ?? (target as Transform)?.gameObject;
            if (go == null)
            {
                target.isDestroyed = true;
                return;
            }
            foreach (GameObject g in Tree(go).Reverse().ToList())
            {
                foreach (Component comp in g.components.ToList()) DestroyComponent(comp);
                g.isDestroyed = true;
            }
            if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
            else go.sceneData?.roots.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b && !b.isDestroyed)
            {
                Disable(b);
                if (b.awoken) Send(b, "OnDestroy");
                StopAllCoroutines(b);
                _behaviours.Remove(b);
                _version++;
            }
            c.isDestroyed = true;
        }

        /// <summary>Clones an object: a GameObject with its whole tree, or the tree of a component.</summary>
        internal static Object Instantiate(Object original, Transform parent, Action<GameObject> beforeAwake)
        {
            GameObject source = (original as GameObject) ?? (original as Component)?.gameObject;
            if (source == null) return Copy.Shallow(original);
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject clone = null;
            Suspended(() =>
            {
                clone = CloneTree(source, parent, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from) Copy.Fields(from, (Component)pair.Value, map);
            });
            clone.name = source.name + "(Clone)";
            beforeAwake?.Invoke(clone);
            if (clone.activeInHierarchy) Awaken(clone);
            return original is Component ? (Object)map[original] : clone;
        }

        /// <summary>Clones a GameObject's tree and runs an action on the clone before its Awake calls.</summary>
        public static GameObject InstantiateTree(GameObject original, Transform parent, Action<GameObject> beforeAwake) => (GameObject)Instantiate(original, parent, beforeAwake);

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject(source.name, source.transform.GetType());
            clone.activeSelfValue = source.activeSelfValue;
            clone.tag = source.tag;
            clone.layer = source.layer;
            if (parent != null) Reparent(clone.transform, parent);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components.Skip(1))
                map[c] = AddComponent(clone, c.GetType());
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, clone.transform, map);
            return clone;
        }

        // ---- messages, coroutines and Invoke ----

        static int Order(MonoBehaviour b)
        {
            Type type = b.GetType();
            if (!_orders.TryGetValue(type, out int order))
                _orders[type] = order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            return order;
        }

        static MonoBehaviour[] _ordered = new MonoBehaviour[0];
        static int _orderedCount = -1, _orderedVersion = -1, _version;

        /// <summary>The behaviours in execution order, as they were when asked (kept until one is added or removed).</summary>
        internal static MonoBehaviour[] Ordered()
        {
            if (_orderedVersion != _version || _orderedCount != _behaviours.Count)
            {
                // Behaviours with equal order run in the order they were added, because OrderBy
                // keeps ties in place, while Unity promises no order among them.
                _ordered = _behaviours.OrderBy(Order).ToArray();
                _orderedVersion = _version;
                _orderedCount = _behaviours.Count;
            }
            return _ordered;
        }

        /// <summary>Whether a behaviour has a message method.</summary>
        internal static bool Has(MonoBehaviour b, string name) => Message(b.GetType(), name) != null;

        static MethodInfo Message(Type type, string name)
        {
            if (_messages.TryGetValue((type, name), out MethodInfo method)) return method;
            for (Type t = type; t != null && method == null; t = t.BaseType)
                method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return _messages[(type, name)] = method;
        }

        /// <summary>Calls a message method if the behaviour has it; an exception is logged, as Unity does.</summary>
        public static void Send(MonoBehaviour b, string name)
        {
            MethodInfo method = Message(b.GetType(), name);
            if (method == null) return;
            try
            {
                if (method.Invoke(b, null) is IEnumerator routine) StartCoroutine(b, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Routine r = new Routine { owner = owner };
            r.stack.Push(routine);
            _routines.Add(r);
            Advance(r);
            return new Coroutine { routine = r };
        }

        static void Advance(Routine r)
        {
            r.steppedFrame = Time.frameCount;
            r.wait = null;
            while (!r.done)
            {
                if (r.stack.Count == 0)
                {
                    r.done = true;
                    break;
                }
                IEnumerator top = r.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    r.done = true;
                    break;
                }
                if (!moved)
                {
                    r.stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                r.wait = yielded;
                if (yielded is WaitForSeconds seconds) r.resumeAt = Time.time + seconds.seconds;
                break;
            }
            if (r.done) _routines.Remove(r);
        }

        static bool Ready(Routine r)
        {
            switch (r.wait)
            {
                case WaitForSeconds _: return Time.time >= r.resumeAt - 1e-4f;
                case Coroutine c: return c.routine == null || c.routine.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void ResumeRoutines(bool endOfFrame)
        {
            foreach (Routine r in _routines.ToList())
            {
                if (r.done || (r.wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (!endOfFrame && r.steppedFrame == Time.frameCount) continue;
                if (Ready(r)) Advance(r);
            }
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c?.routine == null) return;
            c.routine.done = true;
            _routines.Remove(c.routine);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Routine r in _routines.Where(r => ReferenceEquals(r.owner, owner)).ToList())
                StopCoroutine(new Coroutine { routine = r });
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time) => _invokes.Add((owner, method, Time.time + time));
    }
}
