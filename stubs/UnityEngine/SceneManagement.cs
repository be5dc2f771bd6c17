// Stand-in for Unity's UnityEngine.SceneManagement: scenes are built in code by the program that
// registers them (UnityEngine.StandIn.Engine.RegisterScene), then loaded and unloaded as in Unity.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name => data?.name;

        public bool isLoaded => data != null && data.isLoaded;

        public GameObject[] GetRootGameObjects() => data.roots.ToArray();

        public static bool operator ==(Scene a, Scene b) => a.data == b.data;

        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
    }

    public static class SceneManager
    {
        /// <summary>Told each scene that has just been unloaded.</summary>
        public static event System.Action<Scene> sceneUnloaded;

        /// <summary>
        /// Handlers are dropped whenever Engine.Resetting fires, which has no counterpart in Unity,
        /// so subscribers must subscribe again after a reset.
        /// </summary>
        static SceneManager() => Engine.Resetting += () => sceneUnloaded = null;

        internal static void Unloaded(SceneData scene) => sceneUnloaded?.Invoke(new Scene(scene));

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Engine.activeScene = scene.data;
            return true;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(Engine.scenes.FirstOrDefault(s => s.buildIndex == buildIndex));

        public static Scene GetSceneByName(string name) => new Scene(Engine.scenes.FirstOrDefault(s => s.name == name));

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(sceneName, mode);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Engine.Unload(Engine.scenes.FirstOrDefault(s => s.name == sceneName));
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>A loaded scene: its name, build index and root objects.</summary>
    internal sealed class SceneData
    {
        public string name;
        public int buildIndex = -1;
        public bool isLoaded;
        public bool isPrefab;
        public readonly List<GameObject> roots = new List<GameObject>();
    }
}
