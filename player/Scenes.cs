using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityTest;
using Zenject;
using Zaltanix.Game.Installers;
using zaltanix.coreserver;
using zaltanix.idlecats;
using zaltanix.kernel;
using zaltanix.taskmanager;

namespace Player
{
    /// <summary>
    /// Builds the scenes in code, as the editor's scene files would hold them: each scene's contexts
    /// and installers, its objects and components, and its task lists. The game's own classes do the rest.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The assembly that holds the game and its [DynamicTest] components.</summary>
        public static readonly System.Reflection.Assembly GameAssembly = typeof(Kernel).Assembly;

        static readonly Dictionary<string, Action> Programs = new Dictionary<string, Action>
        {
            ["Idle"] = Idle,
            ["GameTemplate"] = GameTemplate,
            ["QuestsMenu"] = QuestsMenuProgram,
            ["TestPooledController"] = TestPooledControllerProgram,
            ["TestAssertions"] = TestAssertionsProgram,
            ["TestAudioSystem"] = TestAudioSystemProgram,
            ["TestNotificationGenerator"] = TestNotificationGeneratorProgram,
        };

        /// <summary>The game server's address, when not the one that CoreServerSettings names (the tests' in-process server).</summary>
        public static string ServerUrl;

        public static IEnumerable<string> Names => Programs.Keys.Concat(TestScenes).Distinct();

        /// <summary>Resets the engine, then registers the scenes of the program that the scene belongs to and loads its first scene.</summary>
        public static void Start(string name)
        {
            Engine.Reset();
            if (!Programs.TryGetValue(name, out Action program))
                throw new ArgumentException("Unknown scene '" + name + "'. Scenes: " + string.Join(", ", Names));
            program();
        }

        // ---- parts of scenes ----

        /// <summary>
        /// The project context: the kernel with the game's scenes, the framework's and the server
        /// client's installers, and the game's own.
        /// </summary>
        static GameObject ProjectContextObject(KernelSettings settings, params Type[] gameInstallers)
        {
            GameObject go = new GameObject("ProjectContext");
            ProjectContext context = go.AddComponent<ProjectContext>();
            Kernel kernel = go.AddComponent<Kernel>();
            kernel.settings = settings;
            DIKernelInstaller kernelInstaller = go.AddComponent<DIKernelInstaller>();
            kernelInstaller.kernel = kernel;
            DICoreServerInstaller serverInstaller = go.AddComponent<DICoreServerInstaller>();
            if (ServerUrl != null)
            {
                serverInstaller.settings.geoIpUrl = ServerUrl + new Uri(serverInstaller.settings.geoIpUrl).AbsolutePath.TrimStart('/');
                serverInstaller.settings.serverUrl = ServerUrl;
            }
            context.Installers.Add(kernelInstaller);
            context.Installers.Add(serverInstaller);
            foreach (Type installer in gameInstallers)
            {
                context.Installers.Add((MonoInstaller)go.AddComponent(installer));
            }
            return go;
        }

        /// <summary>The template game's project context, which the framework's test scenes use too.</summary>
        static GameObject TemplateProjectContext(KernelSettings settings) =>
            ProjectContextObject(settings, typeof(DIGameTemplateInstaller), typeof(Game.Scripts.Installers.DIWarehousesInstaller),
                typeof(DISalesInstaller), typeof(Zaltanix.Assets.Game.Scripts.Installers.DISeasonsInstaller));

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
            controller.enterTasks = Tasks(controller.transform, "EnterTasks", tasks);
            return controller;
        }
    }
}
