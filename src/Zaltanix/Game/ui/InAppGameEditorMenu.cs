/*
 * Provides the "InApp" tab of the in-game editor as a lazily created singleton drawn with
 * immediate-mode GUILayout. When it has no container, Enable resolves the kernel and the native
 * store, in-app and in-game purchase systems from the Zenject scene container, and on every call
 * it folds all three sections. DrawEditor shows the three collapsible sections inside one scroll
 * view. Each section prints its system's last purchase result and offers one button per product,
 * and each button starts a purchase whose callback only logs the result. Skus come straight from
 * the native system, while in-apps and in-games are listed from the kernel's static game data.
 */
using UnityEngine;
using Zenject;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Frameworks.State;
using Zaltanix.Kernel;
using zaltanix.kernel;
using zaltanix.gameeditor;
using zaltanix.inapp;
using zaltanix.corebase;

namespace zaltanix.game.ui
{
    public class InAppGameEditorMenu : IGameEditorMenu
    {
        static InAppGameEditorMenu _instance;
        public static InAppGameEditorMenu instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new InAppGameEditorMenu();
                }

                return _instance;
            }
            private set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// Resolved in Enable and cleared in Disable; the draw methods use these services, so
        /// Enable has to run before DrawEditor.
        /// </summary>
        DiContainer _container;
        Kernel _kernel;
        INativeInAppSystem _nativeInAppSystem;
        IInAppSystem _inAppSystem;
        IInGameSystem _inGameSystem;
        /// <summary>
        /// Open state of each section. Enable sets all three to false, so the tab opens folded.
        /// </summary>
        bool _skusCollapsibleOpen = false;
        bool _inAppsCollapsibleOpen = false;
        bool _inGamesCollapsibleOpen = false;
        /// <summary>
        /// The product whose button was pressed last, set just before its purchase starts.
        /// </summary>
        InAppStaticModel _currentInApp;
        InGameStaticModel _currentInGame;

        Vector2 _inAppServerScrollViewPos = new Vector2(0, 0);

        public string name { get { return "InApp"; } }
        public bool showInMenuBar { get { return true; } }

        public void Enable()
        {
            if (_container == null)
            {
                _container = GameObject.FindObjectOfType<SceneContext>().Container;
                _kernel = _container.Resolve<Kernel>();
                _nativeInAppSystem = _container.Resolve<INativeInAppSystem>();
                _inAppSystem = _container.Resolve<IInAppSystem>();
                _inGameSystem = _container.Resolve<IInGameSystem>();
            }
            _inAppServerScrollViewPos = Vector2.zero;
            _skusCollapsibleOpen = _inAppsCollapsibleOpen = _inGamesCollapsibleOpen = false;
        }

        public void Disable()
        {
            _container = null;
            _kernel = null;
            _nativeInAppSystem = null;
            _inAppSystem = null;
            _inGameSystem = null;
        }

        public void DrawEditor()
        {
            GameEditorSettings settings = GameEditor.instance.settings;
            // The returned position is stored back so scrolling persists between GUI passes.
            _inAppServerScrollViewPos = GUILayout.BeginScrollView(_inAppServerScrollViewPos, GUILayout.Width(settings.menuWidth), GUILayout.Height(settings.menuHeight));

            // StartCollapse returns the open state, which is stored and decides whether the body
            // is drawn. EndCollapse is called whether or not the section is open, so every
            // StartCollapse has a matching call.
            _skusCollapsibleOpen = GameEditorUI.StartCollapse("Skus", _skusCollapsibleOpen);
            if (_skusCollapsibleOpen)
            {
                SkusInfo();
            }
            GameEditorUI.EndCollapse();

            _inAppsCollapsibleOpen = GameEditorUI.StartCollapse("InApps", _inAppsCollapsibleOpen);
            if (_inAppsCollapsibleOpen)
            {
                InAppsInfo();
            }
            GameEditorUI.EndCollapse();

            _inGamesCollapsibleOpen = GameEditorUI.StartCollapse("InGames", _inGamesCollapsibleOpen);
            if (_inGamesCollapsibleOpen)
            {
                InGamesInfo();
            }
            GameEditorUI.EndCollapse();

            GUILayout.EndScrollView();
        }

        public void DrawGizmos()
        {

        }

        private void SkusInfo()
        {
            //Result label
            switch (_nativeInAppSystem.lastPurchaseResult)
            {
                case PURCHASE_RESULT.CANCEL:
                    GUILayout.Label("Native InApp canceled");
                    break;
                case PURCHASE_RESULT.ERROR:
                    GUILayout.Label("Native InApp error");
                    break;
                case PURCHASE_RESULT.IN_PROCESS:
                    GUILayout.Label("Native InApp in process");
                    break;
                case PURCHASE_RESULT.SUCCESS:
                    GUILayout.Label("Native InApp success");
                    break;
            }

            //Buttons
            InAppSettings settings = _nativeInAppSystem.settings;
            // One button per sku. The purchase result reaches only the console log, while the
            // label above reads lastPurchaseResult again on each GUI pass.
            foreach (string sku in _nativeInAppSystem.Skus)
            {
                if (GUILayout.Button(sku))
                {
                    _nativeInAppSystem.Purchase(sku, (PURCHASE_RESULT result) =>
                    {
                        Debug.Log("native inapp result: " + result);
                    }
                    );
                }
            }
        }

        private void InAppsInfo()
        {
            //Result label
            switch (_inAppSystem.LastPurchaseResult)
            {
                case PURCHASE_RESULT.CANCEL:
                    GUILayout.Label("InApp canceled");
                    break;
                case PURCHASE_RESULT.ERROR:
                    GUILayout.Label("InApp error");
                    break;
                case PURCHASE_RESULT.IN_PROCESS:
                    GUILayout.Label("InApp in process");
                    break;
                case PURCHASE_RESULT.SUCCESS:
                    GUILayout.Label("InApp success");
                    break;
            }
            //Buttons
            IGameStaticModel gameData = _kernel.gameData;
            // Each in-app id is looked up in the static data. The button text joins code and id,
            // so code X with id 7 shows "X(7)".
            foreach (string inAppId in gameData.InApps)
            {
                InAppStaticModel inApp = gameData.GetInApp(inAppId);
                if (GUILayout.Button(inApp.code + "(" + inApp.id + ")"))
                {
                    _currentInApp = inApp;
                    // In-app purchases pass "STANDARD" as the second argument.
                    _inAppSystem.Purchase(_currentInApp, "STANDARD", (PURCHASE_RESULT result) =>
                    {
                        Debug.Log("inapp result: " + result);
                    }
                    );
                }
            }
        }

        private void InGamesInfo()
        {
            //Result label
            switch (_inGameSystem.LastPurchaseResult)
            {
                case PURCHASE_RESULT.CANCEL:
                    GUILayout.Label("InGame canceled");
                    break;
                case PURCHASE_RESULT.ERROR:
                    GUILayout.Label("InGame error");
                    break;
                case PURCHASE_RESULT.IN_PROCESS:
                    GUILayout.Label("InGame in process");
                    break;
                case PURCHASE_RESULT.SUCCESS:
                    GUILayout.Label("InGame success");
                    break;
            }
            //Buttons
            IGameStaticModel gameData = _kernel.gameData;
            // Same layout as InAppsInfo, but over the in-game ids.
            foreach (string inGameId in gameData.InGames)
            {
                InGameStaticModel inGame = gameData.GetInGame(inGameId);
                if (GUILayout.Button(inGame.code + "(" + inGame.id + ")"))
                {
                    _currentInGame = inGame;
                    // In-game purchases pass "Editor" as the second argument.
                    _inGameSystem.Purchase(_currentInGame, "Editor", (PURCHASE_RESULT result) =>
                    {
                        Debug.Log("ingame result: " + result);
                    }
                    );
                }
            }
        }
    }
}
