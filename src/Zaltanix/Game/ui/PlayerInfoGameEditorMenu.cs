/*
 * Provides the "Player" tab of the in-game editor as a lazily created singleton drawn with
 * immediate-mode GUILayout. When it has no container, Enable resolves its services from the
 * Zenject scene container, and on every call it copies the stored local user id into an editable
 * field. Register clears the stored local user id and Relogin writes the edited id into it; both
 * then publish a SyncErrorEvent on the message bus. Below the buttons it shows the local player's
 * id and, in a collapsible section, the amount of every resource key in the static model.
 */
using UnityEngine;
using Zenject;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Frameworks.State;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using zaltanix.gameeditor;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.request;
using zaltanix.corebase;
using zaltanix.corebase.user;

namespace zaltanix.game.ui
{
    public class PlayerInfoGameEditorMenu : IGameEditorMenu
    {
        private static PlayerInfoGameEditorMenu _instance;
        public static PlayerInfoGameEditorMenu instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlayerInfoGameEditorMenu();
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
        private ICallUserController _callUserController;
        private UserModel _player;
        private Zaltanix.Game.GameStaticModel gameStaticModel;
        private UserController _userController;
        private UserView _userView;
        private IMessageBusGlobalSubscriber _messageBus;
        private bool _collapsibleOpen;

        private Vector2 _playerScrollViewPos = new Vector2(0, 0);
        /// <summary>
        /// Edit buffer for the text field. It reaches gameStaticModel.LocalUserId only when Relogin
        /// is pressed.
        /// </summary>
        private string _newLocalUserId = string.Empty;

        public string name { get { return "Player"; } }
        public bool showInMenuBar { get { return true; } }

        public void Enable()
        {
            _playerScrollViewPos = Vector2.zero;

            // Services are resolved only while _container is null, which is on the first Enable
            // and after Disable.
            if (_container == null)
            {
                _container = GameObject.FindObjectOfType<SceneContext>().Container;
                _webEngine = _container.Resolve<IWebCallEngine>();
                _callUserController = _container.Resolve<ICallUserController>();
                gameStaticModel = _container.Resolve<Zaltanix.Game.GameStaticModel>();
                _userController = _container.Resolve<UserController>();
                _userView = _container.Resolve<UserView>("localUserView");
                _messageBus = _container.Resolve<IMessageBusGlobalSubscriber>();
                _player = _container.Resolve<UserModel>("localplayer");

            }

            _newLocalUserId = gameStaticModel.LocalUserId;
        }

        public void Disable()
        {
            _container = null;
            _webEngine = null;
            _callUserController = null;
        }

        public void DrawEditor()
        {
            PlayerScrollView();
        }

        public void DrawGizmos()
        {

        }

        private void PlayerScrollView()
        {
            GameEditorSettings settings = GameEditor.instance.settings;

            _playerScrollViewPos = GUILayout.BeginScrollView(_playerScrollViewPos, GUILayout.Width(settings.menuWidth), GUILayout.Height(settings.menuHeight));

            PlayerInfo();

            GUILayout.EndScrollView();
        }

        private void PlayerInfo()
        {
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Register"))
            {
                // Both buttons change the stored id before notifying, so any handler of the
                // SyncErrorEvent reads the new value.
                gameStaticModel.LocalUserId = string.Empty;
                _messageBus.Notify(new SyncErrorEvent());
            }
            if (GUILayout.Button("Relogin"))
            {
                gameStaticModel.LocalUserId = _newLocalUserId;
                _messageBus.Notify(new SyncErrorEvent());
            }
            GUILayout.EndHorizontal();

            // TextField returns the edited text, which is stored back so typing persists between
            // GUI passes.
            _newLocalUserId = GameEditorUI.TextField("LocalUserId", _newLocalUserId);
            GUILayout.Label("ID: " + _player.id_user);

            _collapsibleOpen = GameEditorUI.StartCollapse("Resources", _collapsibleOpen);
            if (_collapsibleOpen)
            {
                // Lists every key of the static resources dictionary with the controller's current
                // amount, for example "A 5".
                foreach (string resourceId in gameStaticModel.resources.Keys)
                {
                    GUILayout.Label(resourceId + " " + _userController.GetResourceAmount(resourceId));
                }
            }
            GameEditorUI.EndCollapse();
        }
    }
}
