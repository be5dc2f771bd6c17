/*
 * Splash loading screen that shows load progress for scene 1 and then enters the game. After
 * injection, Zenject calls OnInject, which runs OnInAnimationStart to hide the enter button and
 * the error popup, reset progress, show the version and local user id, and start the main theme.
 * Update feeds the scene's load progress into the bar without letting it go backwards. Unlock
 * stores a message and starts a coroutine that waits for the current scene's boot tasks to finish
 * before entering. OnOutAnimationFinish hides the popups and unloads the initial scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Zaltanix.Kernel;
using zaltanix.corebase;
using Zaltanix.Game.UI;
using Zaltanix.Frameworks.State;
using zaltanix.taskmanager;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Frameworks.MicroTasks;
using Zenject;
using zaltanix.kernel;
using zaltanix.idlecats;

namespace zaltanix.game.ui
{
	public class SplashScreen : LoadingScreen
    {
        public Slider progressBar;
        public Button enterButton;
        public GameObject popupError;
        public TextMeshProUGUI popupErrorText, downloadingText;
        public TextMeshProUGUI versionLabel;
        public LoginFailPopup loginFailPopup;
        public ForceUpdatePopup forceUpdatePopup;

        [Inject] private MusicSystem _musicSystem;
        [Inject] private GameSettings _gameSettings;
        [Inject] public IGameStaticModel gameData;
        /// <summary>
        /// Marked [Inject] so Zenject calls it after the injected fields are filled, which
        /// OnInAnimationStart needs.
        /// </summary>
        [Inject]
        private void OnInject()
        {
            OnInAnimationStart();
        }

        public TextMeshProUGUI userIdLabel;
        private SceneModel _sceneModel;
        private float _lastProgress;
        private Coroutine _waitAndEnterCoroutine;

        public override void OnInAnimationStart()
        {
            base.OnInAnimationStart();

            // Scene 1 is the scene whose load progress Update reports and which OnEnterButtonClick
            // enters.
            _sceneModel = _kernel.settings.GetSceneById(1);

            //States
            enterButton.gameObject.SetActive(false);
            popupError.SetActive(false);
            _lastProgress = 0;

            //Version label
            versionLabel.text = "v" + _gameSettings.APP_VERSION;

            //Audio
            _musicSystem.PlayMainTheme();

            userIdLabel.text = gameData.LocalUserId;
        }

        public void OnOutAnimationFinish()
        {
            // hide all popups
            loginFailPopup.Hide();
            forceUpdatePopup.Hide();

            // unload current scene, which is splash
            SceneModel splashScene = _kernel.settings.GetSceneById(_kernel.settings.initialSceneId);
            SceneManager.UnloadSceneAsync(splashScene.sceneName);
        }

        public void OnEnterButtonClick()
        {
            _kernel.EnterScene(_sceneModel);
            _kernel.EnterScene(2);
        }

        protected override void RefreshProgressUI()
        {
            progressBar.value = progress;
        }

        void Update()
        {
            if (_sceneModel != null)
            {
                // Taking the maximum keeps the bar from moving back: readings of 0.4 and then 0.3
                // still show 0.4.
                _lastProgress = Mathf.Max(_sceneModel.loadProgress, _lastProgress);
                SetProgress(_lastProgress);
            }
        }

        public void Unlock(string text)
        {
            popupErrorText.text = text;

            // Any earlier wait is stopped first, so only one coroutine can go on to enter the
            // scene.
            if (_waitAndEnterCoroutine != null)
            {
                StopCoroutine(_waitAndEnterCoroutine);
                _waitAndEnterCoroutine = null;
            }

            _waitAndEnterCoroutine = StartCoroutine(WaitAndEnter());
        }

        IEnumerator WaitAndEnter()
        {
            SceneController sceneController = _kernel.currentScene.sceneController;
            TaskManager enterTasks = sceneController.enterTasks;

            // Checks once per frame until the boot tasks report completion.
            while (!enterTasks.bootCompleted)
            {
                yield return null;
            }

            OnEnterButtonClick();
        }

        public void ShowError(string text)
        {
            popupError.SetActive(true);
            popupErrorText.text = text;
        }
    }
}
