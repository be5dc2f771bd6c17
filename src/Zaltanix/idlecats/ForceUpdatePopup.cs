using UnityEngine;
using zaltanix.ui;
using TMPro;
using Zenject;
using zaltanix.corebase;
using UnityEngine.Events;

namespace zaltanix.idlecats
{
    /// <summary>
    /// Prompt that sends the player to the store page to update the app. Back shows the quit alert
    /// instead of closing it.
    /// </summary>
    public class ForceUpdatePopup : BasicMenu
    {
        public TextMeshProUGUI versionLabel;
        public string openSound;
        public string closeSound;

        [Inject] private MusicSystem _musicSystem;
        [Inject] private GameSettings _gameSettings;
        [Inject] private GameStaticModel _gameStaticModel;

        UnityAction _acceptCallback;

        public void OnInAnimationStart()
        {
            _musicSystem.PlayUISound("ui_menu_open", openSound);
        }

        public void OnOutAnimationStart()
        {
            _musicSystem.PlayUISound("ui_menu_close", closeSound);
        }

        public void SetAcceptButtonCallback(UnityAction callback)
        {
            _acceptCallback = callback;
        }

        /// <summary>
        /// Opens the store URL from GameSettings, then runs the callback when one is set. The popup
        /// stays open, so the player can't carry on without updating.
        /// </summary>
        public void OnAcceptButtonClick()
        {
            Application.OpenURL(_gameSettings.URL_GOOGLE_PLAY);
            if (_acceptCallback != null)
            {
                _acceptCallback();
            }
        }

        public override void OnNativeBackButtonClick()
        {
            NativeBackButtonController.ShowQuitAlert();
        }
    }
}
