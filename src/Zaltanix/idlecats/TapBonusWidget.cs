/*
 * Shows or hides a tap bonus display and records visibility in isShown, so repeated Show or Hide
 * calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace zaltanix.idlecats
{
    public class TapBonusWidget : MonoBehaviour
    {
        public Image icon;
        public TextMeshProUGUI tapBonusLabel;

        public Slider resistanceBar;
        public Image fillBar;

        public bool isShown
        {
            get;
            private set;
        }

        public void Show()
        {
            if (isShown)
            {
                return;
            }

            isShown = true;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            if (!isShown)
            {
                return;
            }

            ForceHide();
        }

        /// <summary>
        /// ForceHide skips the isShown check, so it deactivates the object and resets the flag even
        /// when the object was activated some other way.
        /// </summary>
        public void ForceHide()
        {
            isShown = false;
            gameObject.SetActive(false);
        }
    }
}
