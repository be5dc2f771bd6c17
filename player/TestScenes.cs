using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;
using UnityTest;
using Zenject;
using zaltanix.kernel;

namespace Player
{
    /// <summary>
    /// The framework's test scenes: the template game's project context, and a scene with a
    /// SceneContext (and, where a scene has them, its installers and objects) that the tests run in.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The test scenes that hold more than a bare SceneContext: what each builds.</summary>
        static readonly Dictionary<string, Action> TestSceneBuilders = new Dictionary<string, Action>
        {
            ["TestSales"] = () => SceneContextObject(new UnityEngine.GameObject("DiTestSalesInstaller").AddComponent<Zaltanix.Test.TestSales.DiTestSalesInstaller>()),
            ["TestSeasons"] = () => SceneContextObject(new UnityEngine.GameObject("DITestSeasonsInstaller").AddComponent<Zaltanix.Tests.Seasons.DITestSeasonsInstaller>()),
            ["TestStatistics"] = TestStatisticsScene,
            ["TestExpirablePartialList"] = TestExpirablePartialListScene,
            ["TestQuests"] = TestQuestsScene,
            ["TestBundles"] = TestBundlesScene,
        };

        /// <summary>Tests placed in their scene rather than added by a [DynamicTest], with the timeout set on each.</summary>
        static readonly Dictionary<string, (Type test, float timeout)[]> PlacedTests = new Dictionary<string, (Type, float)[]>
        {
            ["TestCallCreate"] = new[] { (typeof(TestCallCreate), 30f) },
            ["TestInventory"] = new[] { (typeof(TestInventory), 30f) },
            ["CallCharacterTest"] = new[] { (typeof(CallCharacterTest), 30f) },
        };

        /// <summary>The scenes that a [DynamicTest] names, and those with placed tests.</summary>
        public static IEnumerable<string> TestScenes => GameAssembly.GetTypes()
            .Select(t => t.GetCustomAttributes(typeof(IntegrationTest.DynamicTestAttribute), false).FirstOrDefault())
            .OfType<IntegrationTest.DynamicTestAttribute>().Select(a => a.sceneName)
            .Concat(PlacedTests.Keys).Distinct().OrderBy(n => n, StringComparer.Ordinal);

        public static bool IsTestScene(string name) => TestScenes.Contains(name);

        /// <summary>The tests of a scene: its [DynamicTest] components, then the ones placed in it.</summary>
        public static IEnumerable<Type> Tests(string scene) =>
            IntegrationTestRunner.DynamicTests(scene, GameAssembly).Concat(PlacedTests.TryGetValue(scene, out var placed) ? placed.Select(p => p.test) : new Type[0]);

        /// <summary>Runs one test component in a fresh load of its scene.</summary>
        public static TestResult RunTest(Type test)
        {
            var dynamic = (IntegrationTest.DynamicTestAttribute)test.GetCustomAttributes(typeof(IntegrationTest.DynamicTestAttribute), false).FirstOrDefault();
            var placed = PlacedTests.SelectMany(p => p.Value.Select(t => (scene: p.Key, t.test, t.timeout))).FirstOrDefault(p => p.test == test);
            string scene = dynamic?.sceneName ?? placed.scene;
            RegisterTestScene(scene, dynamic == null ? test : null);
            return IntegrationTestRunner.Run(test, scene, dynamic == null ? placed.timeout : (float?)null);
        }

        /// <summary>Loads a test scene as its tests find it, and gives its scene container.</summary>
        public static DiContainer LoadTestScene(string scene)
        {
            RegisterTestScene(scene);
            Engine.LoadSceneNow(scene);
            return UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
        }

        /// <summary>Registers a test scene; a placed test is built into it, so that its SceneContext injects it.</summary>
        static void RegisterTestScene(string scene, Type placedTest = null)
        {
            Engine.Reset();
            ProjectContext.Prefab = () => TemplateProjectContext(new KernelSettings());
            Action build = TestSceneBuilders.TryGetValue(scene, out Action builder) ? builder : () => SceneContextObject();
            Engine.RegisterScene(scene, () =>
            {
                build();
                if (placedTest != null) new UnityEngine.GameObject(placedTest.Name).AddComponent(placedTest);
            });
        }
    }
}
