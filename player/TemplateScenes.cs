/*
 * Builds the template game at run time. GameTemplate lists three scene models, sets the project
 * context to be made from them, registers a builder for each scene name and loads the splash by
 * name. The project context adds an audio system and a pool of level cells to the template
 * context, then hands the pool to the game template installer. Each scene builder creates its
 * canvas and menus in code, fills their placeholders and sets up a scene context with a menu
 * installer. The splash builder also starts its tasks and hands the splash screen to the two tasks
 * that use it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game.Installers;
using Zaltanix.Game.UI;
using EnhancedUI.EnhancedScroller;
using zaltanix.game;
using zaltanix.game.ui;
using zaltanix.gameeditor;
using zaltanix.idlecats;
using zaltanix.kernel;
using zaltanix.ui;
using Zenject;

namespace Player
{
    /// <summary>
    /// The template game: its splash (0) with the start's tasks, its scene of debug menus (1), and
    /// the game editor's scene (2), as SplashScreen enters them. Its project context is the framework
    /// test scenes' one, with the audio, the interface services and the pools of views.
    /// </summary>
    public static partial class Scenes
    {
        static void GameTemplate()
        {
            KernelSettings settings = new KernelSettings();
            settings.scenes.Add(new SceneModel { id = 0, sceneName = "TemplateSplash" });
            settings.scenes.Add(new SceneModel { id = 1, sceneName = "TemplateGame" });
            settings.scenes.Add(new SceneModel { id = 2, sceneName = "TemplateEditor" });
            // The lambda captures settings, so the context is built from these three scene models
            // whenever Prefab is invoked, not when this line runs.
            ProjectContext.Prefab = () => TemplateGameProjectContext(settings);
            Engine.RegisterScene("TemplateSplash", TemplateSplashScene);
            Engine.RegisterScene("TemplateGame", TemplateGameScene);
            // The editor scene has no canvas: it is one new GameObject named GameEditor that
            // carries the GameEditor component.
            Engine.RegisterScene("TemplateEditor", () => new GameObject("GameEditor").AddComponent<GameEditor>());
            Engine.LoadSceneNow("TemplateSplash");
        }

        static GameObject TemplateGameProjectContext(KernelSettings settings)
        {
            GameObject go = TemplateProjectContext(settings);
            ProjectContext context = go.GetComponent<ProjectContext>();
            DIAudioSystemInstaller audio = go.AddComponent<DIAudioSystemInstaller>();
            audio.audioSystem = go.AddComponent<Zaltanix.Core.Game.Audio.AudioSystem>();
            // The clip is 44100 * 90 samples on one channel at 44100 Hz, so it lasts 90 seconds.
            // AudioSystem.Play looks clips up by name, so this one is played with the id
            // SuperIdleCats_main_theme.
            Set(audio.audioSystem, "_clips", new[] { AudioClip.Create("SuperIdleCats_main_theme", 44100 * 90, 1, 44100, false) });
            context.Installers.Add(audio);
            context.Installers.Add(go.AddComponent<DIUIInstaller>());

            PooledByTypeController pools = go.AddComponent<PooledByTypeController>();
            GenericPooledController levelCells = Child<GenericPooledController>(go, "LevelCellView");
            // TemplatePrefab returns the cell component, so .gameObject is what goes into the
            // prefab field.
            Set(levelCells, "_prefab", TemplatePrefab<LevelCellView>("LevelCellView").gameObject);
            Set(pools, "_pools", new List<PooledByTypeController.Pool> { new PooledByTypeController.Pool { key = "LevelCellView", controller = levelCells } });
            // The DIGameTemplateInstaller must already be on go when TemplateProjectContext
            // returns; otherwise GetComponent gives null and this line throws.
            go.GetComponent<DIGameTemplateInstaller>().pooledByTypeController = pools;
            return go;
        }

        static void TemplateSplashScene()
        {
            GameObject canvas = new GameObject("Splash", typeof(RectTransform), typeof(Canvas));
            SplashScreen splash = canvas.AddComponent<SplashScreen>();
            splash.loginFailPopup = InactiveChild<LoginFailPopup>(canvas, "LoginFailPopup");
            splash.forceUpdatePopup = InactiveChild<ForceUpdatePopup>(canvas, "ForceUpdatePopup");
            FillPlaceholders(canvas);
            WireSplashPopups(splash);

            SceneContextObject(MenuInstaller(canvas.transform, new List<BasicMenu>()));
            // TaskLoadBundles and TaskRefreshSplashScreen are looked up below among this scene's
            // children, so both must stay in this list.
            SceneController scene = EnterTasks(typeof(TaskInitControllers), typeof(TaskAuthenticate), typeof(TaskIdleCatsLoginOrRegister),
                typeof(zaltanix.game.TaskInitWarehouses), typeof(TaskInitRegionChat), typeof(TaskLoadBundles), typeof(TaskRefreshSplashScreen));
            scene.GetComponentInChildren<TaskLoadBundles>().splashScreen = splash;
            scene.GetComponentInChildren<TaskRefreshSplashScreen>().splashScreen = splash;
        }

        /// <summary>The template game's debug menus on one canvas, each shown from the start.</summary>
        static void TemplateGameScene()
        {
            GameObject canvas = new GameObject("TemplateUI", typeof(RectTransform), typeof(Canvas));
            Child<zaltanix.game.ui.MainMenu>(canvas, "MainMenu");
            CityBuildingMenu buildings = Child<CityBuildingMenu>(canvas, "CityBuildingMenu");
            buildings.buildingsCellViewPrefab = TemplatePrefab<BuildingCellView>("BuildingCellView");
            InventoryMenu inventories = Child<InventoryMenu>(canvas, "InventoryMenu");
            inventories.inventoryWidget = InventoryWidget(canvas, "PlayerBase", 10);
            inventories.equipmentWidget = InventoryWidget(canvas, "Equipment", 4);
            Child<LevelMenu>(canvas, "LevelMenu");
            Child<SettingsMenu>(canvas, "SettingsMenu");
            Child<GameTemplateMenu>(canvas, "GameTemplateMenu");
            FillPlaceholders(canvas);
            SceneContextObject(MenuInstaller(canvas.transform, new List<BasicMenu>()));
        }

        static InventoryWidget InventoryWidget(GameObject canvas, string name, int slots)
        {
            InventoryWidget widget = Child<InventoryWidget>(canvas, name);
            // The array has one entry per slot, 10 for PlayerBase and 4 for Equipment, and every
            // entry starts as null.
            widget.slotLabels = new TMP_Text[slots];
            return widget;
        }

        /// <summary>A cell prefab with its label.</summary>
        static T TemplatePrefab<T>(string name) where T : Component
        {
            GameObject root = new GameObject(name, typeof(RectTransform));
            T cell = root.AddComponent<T>();
            FillPlaceholders(root);
            Engine.MakePrefab(root);
            return cell;
        }
    }
}
