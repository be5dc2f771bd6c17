using System;
using zaltanix.core.utils;
using zaltanix.corebase;
using zaltanix.kernel;
using zaltanix.taskmanager;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using zaltanix.game.ui;
using UnityEngine;
using Zenject;

namespace zaltanix.game
{
	public class TaskRefreshSplashScreen : Task
	{
		public SplashScreen splashScreen;
		[Inject] IGameStaticModel _gameData;
		[Inject] IMessageBusGlobalSubscriber _messageBus;
        [Inject] GameSettings _gameSettings;
        [Inject] private RestartManager _restartManager;

        [Inject]
		void OnInject()
		{
			_messageBus.Subscribe<LoginErrorEvent>(OnLoginError);
		}

		private void OnDestroy()
		{
			_messageBus.UnSubscribe<LoginErrorEvent>(OnLoginError);
		}

        protected override void DoStart()
        {
            splashScreen.Unlock("LOGIN OK\n" + "id user = " + _gameData.LocalUserId);
            Complete();
        }

		public void OnLoginError(IMessageBusEvent busEvent)
		{
			LoginErrorEvent loginErrorEvent = (LoginErrorEvent) busEvent;
            if (loginErrorEvent.errorCode == ErrorCodes.ConnectionError)
            {
#if UNITY_EDITOR
                    Debug.Log("#Authentication Connection Error!");
#endif
                
                splashScreen.loginFailPopup.SetDescriptionText(Language.Get("UI_LOGIN_FAIL_POPUP_DESCRIPTION", "UI"));
                splashScreen.loginFailPopup.SetAcceptButtonCallback(() =>
                {
                    _restartManager.Restart();
                });
                splashScreen.loginFailPopup.Show();
            }
            else if (loginErrorEvent.errorCode == ErrorCodes.ClientVersionRequireUpdate)
            {
#if UNITY_EDITOR
                    Debug.Log("#Authentication Client Version Error!");
#endif
                ForceUpdate();
            }
            else if (loginErrorEvent.errorCode == ErrorCodes.ServerUnderMaintenance)
            {
                EnableMaintenance();
            }
			else
			{
				splashScreen.ShowError("LOGIN ERROR\n" +
					"Result = " + loginErrorEvent.result + "\n" +
					"Error code = " + loginErrorEvent.errorCode);
			}
		}

		protected virtual void ForceUpdate()
		{
			splashScreen.forceUpdatePopup.Show();
		}
		
        protected virtual void EnableMaintenance()
        {
            
        }

        private void OnForceUpdateAlertClick(string text)
		{
			NativeAlert.ClearAlertCallback(OnForceUpdateAlertClick);
			Application.OpenURL(_gameSettings.URL_GOOGLE_PLAY);
		}
	}
}
