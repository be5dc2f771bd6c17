/*
 * Shows a login failure message with an accept button that hides the popup and then runs the
 * stored callback. Opening and closing play the configured sounds. The device back button shows
 * the quit alert instead of accepting.
 */
using UnityEngine;
using zaltanix.ui;
using TMPro;
using Zenject;
using zaltanix.corebase;
using UnityEngine.Events;

namespace zaltanix.idlecats
{
    public class LoginFailPopup : BasicMenu
    {
        public TextMeshProUGUI descriptionLabel;
        public string openSound;
        public string closeSound;

        [Inject] private MusicSystem _musicSystem;
        UnityAction _acceptCallback;

        public void OnInAnimationStart()
        {
            _musicSystem.PlayUISound("ui_menu_open", openSound);
        }

        public void OnOutAnimationStart()
        {
            _musicSystem.PlayUISound("ui_menu_close", closeSound);
        }

        public void SetDescriptionText(string text)
        {
            descriptionLabel.text = text;
        }

        /// <summary>
        /// Disabling drops the callback and hides the popup at once, so a later show runs only a
        /// callback set again after that.
        /// </summary>
        void OnDisable()
        {
            _acceptCallback = null;
            HideNow();
        }

        public void SetAcceptButtonCallback(UnityAction callback)
        {
            _acceptCallback = callback;
        }

        public void OnAcceptButtonClick()
        {
            Hide();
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
