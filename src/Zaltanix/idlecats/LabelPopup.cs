/*
 * Shows a title and a description with one accept button, which hides the popup and then runs the
 * callback if one is set; the back button does the same.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;

namespace zaltanix.idlecats
{
    public class LabelPopup : IdleCatsBasicPopup
    {
        public TextMeshProUGUI title;
        public TextMeshProUGUI descriptionLabel;

        UnityAction _acceptCallback;

        public void SetTitleText(string text)
        {
            title.text = text;
        }

        public void SetDescriptionText(string text)
        {
            descriptionLabel.text = text;
        }

        /// <summary>
        /// Disabling clears the callback and hides the popup at once, so a reused popup runs only a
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

        /// <summary>
        /// Left empty so that tapping outside cannot close the popup and skip the callback.
        /// </summary>
        public override void OnPopupBackgroundClick()
        {

        }

        public override void OnNativeBackButtonClick()
        {
            OnAcceptButtonClick();
        }
    }
}
