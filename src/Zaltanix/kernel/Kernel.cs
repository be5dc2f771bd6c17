using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using zaltanix.corebase;

namespace zaltanix.kernel
{
    /// <summary>
    /// Lives in the project context and moves the game between its scenes: entering a scene loads
    /// it beside the others, makes it the current scene and runs its enter tasks. Scenes entered
    /// while another loads wait their turn.
    /// </summary>
    public class Kernel : MonoBehaviour
    {
        public KernelSettings settings = new KernelSettings();

        public SceneModel currentScene { get; private set; }

        [Inject] public IGameStaticModel gameData;

        private readonly Queue<SceneModel> _scenesToEnter = new Queue<SceneModel>();
        private bool _entering;

        private void Start()
        {
            if (settings.scenes.Count > 0)
            {
                EnterScene(settings.initialSceneId);
            }
        }

        public void EnterScene(int sceneId)
        {
            EnterScene(settings.GetSceneById(sceneId));
        }

        public void EnterScene(SceneModel scene)
        {
            _scenesToEnter.Enqueue(scene);
            if (!_entering)
            {
                // Set before the coroutine starts: a scene already loaded is entered at once, inside StartCoroutine.
                _entering = true;
                StartCoroutine(EnterScenes());
            }
        }

        /// <summary>Leaves every scene (running their exit tasks), unloads them and enters the initial one again.</summary>
        public void Restart()
        {
            foreach (SceneController scene in FindObjectsOfType<SceneController>())
            {
                scene.Exit();
            }
            StopAllCoroutines();
            _scenesToEnter.Clear();
            _entering = true;
            StartCoroutine(ReloadInitialScene());
        }

        private IEnumerator ReloadInitialScene()
        {
            SceneModel initialScene = settings.GetSceneById(settings.initialSceneId);
            yield return SceneManager.LoadSceneAsync(initialScene.sceneName, LoadSceneMode.Single);
            _entering = false;
            EnterScene(initialScene);
        }

        private IEnumerator EnterScenes()
        {
            while (_scenesToEnter.Count > 0)
            {
                SceneModel scene = _scenesToEnter.Dequeue();
                if (!SceneManager.GetSceneByName(scene.sceneName).isLoaded)
                {
                    AsyncOperation load = SceneManager.LoadSceneAsync(scene.sceneName, LoadSceneMode.Additive);
                    while (!load.isDone)
                    {
                        scene.loadProgress = load.progress;
                        yield return null;
                    }
                }
                scene.loadProgress = 1f;

                scene.sceneController = SceneManager.GetSceneByName(scene.sceneName).GetRootGameObjects()
                    .Select(root => root.GetComponentInChildren<SceneController>(true))
                    .FirstOrDefault(controller => controller != null);
                currentScene = scene;
                if (scene.sceneController != null && scene.sceneController.enterTasks != null)
                {
                    scene.sceneController.enterTasks.Run();
                }
            }
            _entering = false;

            // The scenes are in: the loading screens of the others go.
            foreach (Zaltanix.Kernel.LoadingScreen screen in FindObjectsOfType<Zaltanix.Kernel.LoadingScreen>())
            {
                if (screen.isVisible && screen.gameObject.scene.name != currentScene.sceneName)
                {
                    screen.Hide();
                }
            }
        }
    }
}
