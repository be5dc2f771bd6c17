using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityTest;
using Zenject;
using zaltanix.idlecats;
using zaltanix.kernel;
using zaltanix.taskmanager;

namespace Player
{
    /// <summary>
    /// Builds the scenes in code, as the editor's scene files would hold them: each scene's contexts
    /// and installers, its objects and components, and its task lists. The game's own classes do the rest.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The assembly that holds the game and its [DynamicTest] components.</summary>
        public static readonly System.Reflection.Assembly Game = typeof(Kernel).Assembly;

        static readonly Dictionary<string, Action> Programs = new Dictionary<string, Action>
        {
            ["Idle"] = Idle,
        };

        public static IEnumerable<string> Names => Programs.Keys.Concat(TestScenes).Distinct();

        /// <summary>The scenes that a [DynamicTest] names.</summary>
        public static IEnumerable<string> TestScenes => Game.GetTypes()
            .Select(t => t.GetCustomAttributes(typeof(IntegrationTest.DynamicTestAttribute), false).FirstOrDefault())
            .OfType<IntegrationTest.DynamicTestAttribute>().Select(a => a.sceneName).Distinct().OrderBy(n => n);

        public static bool IsTestScene(string name) => TestScenes.Contains(name);

        /// <summary>Resets the engine, then registers the scenes of the program that the scene belongs to and loads its first scene.</summary>
        public static void Start(string name)
        {
            Engine.Reset();
            if (!Programs.TryGetValue(name, out Action program))
                throw new ArgumentException("Unknown scene '" + name + "'. Scenes: " + string.Join(", ", Names));
            program();
        }

        /// <summary>Runs one [DynamicTest] component in a fresh load of its scene.</summary>
        public static TestResult RunTest(Type test)
        {
            string scene = ((IntegrationTest.DynamicTestAttribute)test.GetCustomAttributes(typeof(IntegrationTest.DynamicTestAttribute), false)[0]).sceneName;
            Engine.Reset();
            ProjectContext.Prefab = () => ProjectContextObject(new KernelSettings());
            Engine.RegisterScene(scene, () => SceneContextObject());
            return IntegrationTestRunner.Run(test, scene);
        }

        // ---- programs ----

        static void Idle()
        {
            KernelSettings settings = new KernelSettings();
            settings.scenes.Add(new SceneModel { id = 0, sceneName = "Splash" });
            settings.initialSceneId = 0;
            ProjectContext.Prefab = () => ProjectContextObject(settings);
            Engine.RegisterScene("Splash", () =>
            {
                SceneContextObject();
                EnterTasks(typeof(TaskSetupGraphics));
            });
            Engine.LoadSceneNow("Splash");
        }

        // ---- parts of scenes ----

        /// <summary>The project context: the kernel with the game's scenes, and the framework's installer.</summary>
        static GameObject ProjectContextObject(KernelSettings settings)
        {
            GameObject go = new GameObject("ProjectContext");
            ProjectContext context = go.AddComponent<ProjectContext>();
            Kernel kernel = go.AddComponent<Kernel>();
            kernel.settings = settings;
            DIKernelInstaller installer = go.AddComponent<DIKernelInstaller>();
            installer.kernel = kernel;
            context.Installers.Add(installer);
            return go;
        }

        static SceneContext SceneContextObject(params MonoInstaller[] installers)
        {
            SceneContext context = new GameObject("SceneContext").AddComponent<SceneContext>();
            context.Installers.AddRange(installers);
            return context;
        }

        /// <summary>The scene's controller with its enter tasks, one object a task, in order.</summary>
        static SceneController EnterTasks(params Type[] tasks)
        {
            SceneController controller = new GameObject("SceneController").AddComponent<SceneController>();
            TaskManager manager = new GameObject("EnterTasks").AddComponent<TaskManager>();
            manager.transform.SetParent(controller.transform);
            controller.enterTasks = manager;
            foreach (Type type in tasks)
            {
                GameObject go = new GameObject(type.Name);
                go.transform.SetParent(manager.transform);
                manager.tasks.Add((Task)go.AddComponent(type));
            }
            return controller;
        }
    }
}
