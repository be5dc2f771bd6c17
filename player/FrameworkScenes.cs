/*
 * Builds the framework's test and manual scenes in code. A test scene is a scene context with an
 * installer object. Manual scenes go through ManualScene, which gives the kernel a one-scene
 * settings model, points the project context at a template built from it, registers the builder
 * and loads the scene at once. Set writes private fields by reflection, Child and Child<T> make
 * parented objects, and the view builders mark finished objects as prefabs and hand them to
 * controllers' _prefab fields. Installers get the same instances the scene's objects use, through
 * public fields or Set.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Zenject;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Test.MVC;
using Zaltanix.Test.Statistics;
using Zaltanix.Tests.ExpirablePartialList;
using Zaltanix.Tests.Quests;
using zaltanix.coreserver;
using zaltanix.game.Test;
using zaltanix.idlecats;
using zaltanix.kernel;
using zaltanix.localpushnotification;

namespace Player
{
    /// <summary>
    /// The scenes of the framework's quests, statistics, MVC, audio, assertion, bundle and
    /// notification tests: their installers and objects, with the serialized fields set as the
    /// scenes would, and the manual ones as programs.
    /// </summary>
    public static partial class Scenes
    {
        // ---- test scenes ----

        static void TestStatisticsScene() => SceneContextObject(Installer<DITestStatisticsInstaller>());

        static void TestExpirablePartialListScene() => SceneContextObject(Installer<DiExpirablePartialListTestInstaller>());

        /// <summary>
        /// Reuses the quests menu build, and unlike QuestsMenuProgram it adds no enter task.
        /// </summary>
        static void TestQuestsScene() => QuestsScene();

        /// <summary>A bare scene; the bundle server the tests name is the game server stand-in, reached through the host setting.</summary>
        static void TestBundlesScene()
        {
            // The bundle host resolves to ServerUrl when that is set, else to the default
            // serverUrl of a new CoreServerSettings, with the bundles path appended.
            Hosts.Map("bundles.example", (ServerUrl ?? new CoreServerSettings().serverUrl) + "standin/bundles/");
            SceneContextObject();
        }

        // ---- manual scenes ----

        /// <summary>The quests menu, which its enter task fills with one quest group made by hand.</summary>
        static void QuestsMenuProgram() => ManualScene("QuestsMenu", () =>
        {
            // The menu, its pools and its installer are built before the enter task type is named.
            QuestsScene();
            EnterTasks(typeof(TaskLoadQuestsExample));
        });

        /// <summary>The pools of animal, cat, dog, monkey and laser views, and the test that shows and frees them.</summary>
        static void TestPooledControllerProgram() => ManualScene("TestPooledController", () =>
        {
            // Plain animals and lasers each get a dedicated controller holding its view prefab.
            AnimalsController animals = new GameObject("AnimalsController").AddComponent<AnimalsController>();
            Set(animals, "_prefab", AnimalViewPrefab<AnimalView>("AnimalView"));
            LaserController lasers = new GameObject("LaserController").AddComponent<LaserController>();
            Set(lasers, "_prefab", LaserViewPrefab());

            // Cats use a CatView prefab with its extra text, while dogs and monkeys are plain
            // AnimalView prefabs under other names.
            GenericPooledController cats = GenericPool("CatsController", AnimalViewPrefab<CatView>("CatView"));
            GenericPooledController dogs = GenericPool("DogsController", AnimalViewPrefab<AnimalView>("DogView"));
            GenericPooledController monkeys = GenericPool("MonkeysController", AnimalViewPrefab<AnimalView>("MonkeyView"));
            PooledByTypeController byType = new GameObject("AnimalsByTypeController").AddComponent<PooledByTypeController>();
            // The by-type controller picks among the three generic pools by the string keys Cat,
            // Dog and Monkey.
            Set(byType, "_pools", new System.Collections.Generic.List<PooledByTypeController.Pool>
            {
                new PooledByTypeController.Pool { key = "Cat", controller = cats },
                new PooledByTypeController.Pool { key = "Dog", controller = dogs },
                new PooledByTypeController.Pool { key = "Monkey", controller = monkeys },
            });

            // The test holds every controller built above and is set to ask for 2 animals, 2 cats,
            // 1 dog and 1 monkey.
            TestPooledController test = new GameObject("TestPooledController").AddComponent<TestPooledController>();
            test.Controller = byType;
            test.AnimalsController = animals;
            test.LaserController = lasers;
            test.GenericControllers = new[] { cats, dogs, monkeys };
            test.ByTypeControllers = new[] { byType };
            test.AnimalAmount = 2;
            test.CatAmount = 2;
            test.DogAmount = 1;
            test.MonkeyAmount = 1;

            // The installer binds the same animals and lasers instances the test holds.
            DIAnimalsInstaller installer = Installer<DIAnimalsInstaller>();
            installer.AnimalsController = animals;
            installer.LaserController = lasers;
            SceneContextObject(installer);
        });

        /// <summary>The six assertion buttons, each wired to its handler.</summary>
        static void TestAssertionsProgram() => ManualScene("TestAssertions", () =>
        {
            SceneContextObject();
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            TestAssertions test = canvas.AddComponent<TestAssertions>();
            for (int i = 1; i <= 6; i++)
            {
                // ToString("00") pads to two digits, so button AssertButton03 calls
                // OnAssertButton03Clicked on the test.
                string number = i.ToString("00");
                Button button = Child<Button>(canvas, "AssertButton" + number);
                PersistentCall.Add(button.onClick, test, "OnAssertButton" + number + "Clicked");
            }
        });

        /// <summary>The audio system with the clips the test plays, bound by its installer, and the test that plays them on keys a, b and m.</summary>
        static void TestAudioSystemProgram() => ManualScene("TestAudioSystem", () =>
        {
            AudioSystem audio = new GameObject("AudioSystem").AddComponent<AudioSystem>();
            string[] clips = { "interface1", "interface2", "interface3", "interface4", "interface5",
                "sword-unsheathe2", "sword-unsheathe3", "sword-unsheathe4", "TestMusic" };
            // Each clip is mono at 44100 Hz, so 44100 samples make one second, and TestMusic's
            // 44100 * 60 samples make one minute.
            Set(audio, "_clips", Array.ConvertAll(clips, name => AudioClip.Create(name, name == "TestMusic" ? 44100 * 60 : 44100, 1, 44100, false)));
            // The test and the installer share this one audio system.
            new GameObject("TestAudioSystem").AddComponent<TestAudioSystem>().audioSystem = audio;

            DIAudioSystemInstaller installer = Installer<DIAudioSystemInstaller>();
            installer.audioSystem = audio;
            SceneContextObject(installer);
        });

        /// <summary>The test generator, and the controller that hands its notifications to the device when the game goes to the background.</summary>
        static void TestNotificationGeneratorProgram() => ManualScene("TestNotificationGenerator", () =>
        {
            SceneContextObject();
            GameObject notifications = new GameObject("LocalPushNotifications");
            TestNotificationGenerator generator = notifications.AddComponent<TestNotificationGenerator>();
            // The generator sits beside the controller on one object and is the only entry in its
            // generator array.
            Set(notifications.AddComponent<LocalPushNotificationController>(), "_generators", new LocalPushNotificationGenerator[] { generator });
        });

        // ---- parts ----

        /// <summary>A scene of the template game that the kernel enters (running its enter tasks), loaded at once.</summary>
        static void ManualScene(string name, Action build)
        {
            // The settings hold a single scene with id 0, which is also the initial id, so the
            // kernel starts in this scene. ProjectContext.Prefab is a factory that captures these
            // settings, and the builder is registered under the same name the settings and
            // LoadSceneNow use.
            KernelSettings settings = new KernelSettings();
            settings.scenes.Add(new SceneModel { id = 0, sceneName = name });
            settings.initialSceneId = 0;
            ProjectContext.Prefab = () => TemplateProjectContext(settings);
            Engine.RegisterScene(name, build);
            Engine.LoadSceneNow(name);
        }

        /// <summary>
        /// Each installer lives on its own new GameObject named after its type.
        /// </summary>
        static T Installer<T>() where T : MonoInstaller => new GameObject(typeof(T).Name).AddComponent<T>();

        /// <summary>Sets a serialized field, as the scene file does, wherever in the type's bases it is declared.</summary>
        static void Set(object target, string field, object value) => FindField(target.GetType(), field).SetValue(target, value);

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            GameObject child = new GameObject(name, components);
            // SetParent without a second argument keeps world placement, unlike NewButton, which
            // keeps local placement.
            child.transform.SetParent(parent.transform);
            return child;
        }

        /// <summary>
        /// Creates the child with T already on it and returns that component.
        /// </summary>
        static T Child<T>(GameObject parent, string name) where T : Component => Child(parent, name, typeof(T)).GetComponent<T>();

        /// <summary>
        /// A sprite with only a name set.
        /// </summary>
        static Sprite Placeholder(string name) => new Sprite { name = name };

        /// <summary>The quests menu with its pools of group and quest views, and the quests installer that binds them.</summary>
        static void QuestsScene()
        {
            GameObject canvas = new GameObject("QuestsMenu", typeof(RectTransform), typeof(Canvas));
            QuestsMenu menu = canvas.AddComponent<QuestsMenu>();
            // The menu gets its Groups child as the container for quest groups.
            Set(menu, "_groupsContainer", Child(canvas, "Groups", typeof(RectTransform)).transform);

            QuestsGroupController groupController = new GameObject("QuestsGroupController").AddComponent<QuestsGroupController>();
            Set(groupController, "_prefab", QuestsGroupViewPrefab());
            QuestController questController = new GameObject("QuestController").AddComponent<QuestController>();
            Set(questController, "_prefab", QuestViewPrefab());

            // The installer receives both pool controllers and the menu built above, then becomes
            // the scene context's installer.
            DIQuestsTestInstaller installer = Installer<DIQuestsTestInstaller>();
            Set(installer, "_questsGroupController", groupController);
            Set(installer, "_questController", questController);
            Set(installer, "_questsMenu", menu);
            SceneContextObject(installer);
        }

        static GenericPooledController GenericPool(string name, Component prefab)
        {
            GenericPooledController controller = new GameObject(name).AddComponent<GenericPooledController>();
            // The pool stores the prefab's GameObject, not the view component passed in.
            Set(controller, "_prefab", prefab.gameObject);
            return controller;
        }

        static T AnimalViewPrefab<T>(string name) where T : AnimalView
        {
            GameObject root = new GameObject(name);
            T view = root.AddComponent<T>();
            view.Renderer = root.AddComponent<SpriteRenderer>();
            // The sprite is named after the view, and CatView also gets an ExtraText child;
            // MakePrefab runs only after every part is attached.
            view.Renderer.sprite = Placeholder(name);
            view.Text = Child<TextMesh>(root, "Text");
            if (view is CatView cat)
            {
                cat.ExtraText = Child<TextMesh>(root, "ExtraText");
            }
            Engine.MakePrefab(root);
            return view;
        }

        static LaserView LaserViewPrefab()
        {
            GameObject root = new GameObject("LaserView");
            LaserView view = root.AddComponent<LaserView>();
            view.Particles = root.AddComponent<ParticleSystem>();
            Engine.MakePrefab(root);
            return view;
        }

        static QuestsGroupView QuestsGroupViewPrefab()
        {
            GameObject root = new GameObject("QuestsGroupView", typeof(RectTransform));
            QuestsGroupView view = root.AddComponent<QuestsGroupView>();
            Set(view, "_titleLabel", Child<TextMeshProUGUI>(root, "Title"));
            Set(view, "_questsContainer", Child(root, "Quests", typeof(RectTransform)).transform);
            Engine.MakePrefab(root);
            return view;
        }

        static QuestView QuestViewPrefab()
        {
            GameObject root = new GameObject("QuestView", typeof(RectTransform));
            QuestView view = root.AddComponent<QuestView>();
            Set(view, "_backgroundImage", root.AddComponent<Image>());
            Set(view, "_titleLabel", Child<TextMeshProUGUI>(root, "Title"));
            Set(view, "_definitionLabel", Child<TextMeshProUGUI>(root, "Definition"));
            Set(view, "_rewardsLabel", Child<TextMeshProUGUI>(root, "Rewards"));
            // Progress labels and bars are two-element arrays, filled at index 0 and 1 in child
            // order.
            Set(view, "_progressLabel", new[] { Child<TextMeshProUGUI>(root, "Progress0"), Child<TextMeshProUGUI>(root, "Progress1") });
            Set(view, "_progressBar", new[] { Child<Slider>(root, "Bar0"), Child<Slider>(root, "Bar1") });
            // The normal and completed states get distinct named placeholder sprites.
            Set(view, "_normalSprite", Placeholder("QuestNormal"));
            Set(view, "_completedSprite", Placeholder("QuestCompleted"));
            Engine.MakePrefab(root);
            return view;
        }
    }
}
