/*
 * Provides the "CoreServer" tab of the in-game editor as a lazily created singleton drawn with
 * immediate-mode GUILayout. Enable resolves the Zenject scene container and the web call engine
 * when it has no container, which is on first use or after Disable cleared it, and it resets the
 * scroll position and the echo status. DrawEditor draws a scroll view holding an Echo button.
 * Pressing the button resolves a new CallEcho, sends a fixed test string, and the success or
 * failure callback later replaces the status text shown beside the button.
 */
using UnityEngine;
using Zenject;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Frameworks.State;
using Zaltanix.Kernel;
using zaltanix.gameeditor;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.request;
using zaltanix.corebase;

namespace zaltanix.game.ui
{
    public class CoreServerGameEditorMenu : IGameEditorMenu
    {
        private static CoreServerGameEditorMenu _instance;
        public static CoreServerGameEditorMenu instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CoreServerGameEditorMenu();
                }

                return _instance;
            }
            private set
            {
                _instance = value;
            }
        }

        private DiContainer _container;
        private IWebCallEngine _webEngine;
        private CallEcho _callEcho;
        private string _echoText;
        private Vector2 _coreServerScrollViewPos = new Vector2(0, 0);

        public string name { get { return "CoreServer"; } }
        public bool showInMenuBar { get { return true; } }

        public void Enable()
        {
            _coreServerScrollViewPos = Vector2.zero;
            _echoText = "Not sent";

            // Services are resolved only while the container is null, so repeated Enable calls
            // reuse them until Disable clears them.
            if (_container == null)
            {
                _container = GameObject.FindObjectOfType<SceneContext>().Container;
                _webEngine = _container.Resolve<IWebCallEngine>();
            }
        }

        public void Disable()
        {
            _container = null;
            _webEngine = null;
            _callEcho = null;
        }

        public void DrawEditor()
        {
            CoreServerInfo();
        }

        public void DrawGizmos()
        {

        }

        private void CoreServerInfo()
        {
            GameEditorSettings settings = GameEditor.instance.settings;

            // BeginScrollView returns the updated position, which is stored back so scrolling
            // persists between GUI passes.
            _coreServerScrollViewPos = GUILayout.BeginScrollView(_coreServerScrollViewPos,GUILayout.Width(settings.menuWidth), GUILayout.Height(settings.menuHeight));
            EchoCallInfo();
            GUILayout.EndScrollView();
        }

        private void EchoCallInfo()
        {
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Echo"))
            {
                // This text stays until one of the callbacks runs. Pressing the button again
                // starts over with a new call object.
                _echoText = "Sent, not replied";

                _callEcho = _container.Resolve<CallEcho>();
                _callEcho.voice = "Echo test string";
                _callEcho.Call(
                    (CallBase callObject) =>
                    {
                        _echoText = "echo success";
                    },
                    (CallBase callObject) =>
                    {
                        _echoText = "echo fail";
                    }
                    );
            }
            GUILayout.Label(_echoText);
            GUILayout.EndHorizontal();
        }
    }
}
