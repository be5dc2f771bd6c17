/*
 * Startup task that polls once a frame until the scene at build index 2 is loaded. It then makes
 * that scene the active one, enables the game controller, and completes.
 */
using UnityEngine;
using System.Collections;
using Zenject;
using zaltanix.taskmanager;
using UnityEngine.SceneManagement;

namespace zaltanix.idlecats
{
public class TaskStartGame : Task
{
    [Inject]
    private GameController _gameController;

    [Inject]
    private kernel.Kernel _kernel;

    private const int SCENE_BUILD_INDEX = 2;

    protected override void DoStart()
    {
        StartCoroutine(WaitAndSetActiveScene());
    }

    private IEnumerator WaitAndSetActiveScene()
    {
        while (! SceneManager.GetSceneByBuildIndex(SCENE_BUILD_INDEX).isLoaded)
        {
            yield return null;
        }

        Scene scene = SceneManager.GetSceneByBuildIndex(SCENE_BUILD_INDEX);
        SceneManager.SetActiveScene(scene);

        _gameController.Enable();
        
        Complete();
    }
}
}
