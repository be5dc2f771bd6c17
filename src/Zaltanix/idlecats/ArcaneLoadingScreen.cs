/*
 * Shows the totals screen for an arcane load: fills two seed labels, hides the UI group when the
 * in-animation starts and fades it in on request, ignores background taps and turns the native
 * back button into the quit prompt.
 */
using UnityEngine;
using TMPro;
using zaltanix.ui;

using UnityEngine.UI;
using DG.Tweening;

namespace zaltanix.idlecats {
    public class ArcaneLoadingScreen : PopupMenu {
        public CanvasGroup uiCanvasGroup;

        public TextMeshProUGUI totalSeedsLabel;
        public TextMeshProUGUI seedsEarnedLabel;

        public void SetTotalSeeds(double totalSeeds) {
            this.totalSeedsLabel.text = totalSeeds.ToDotSeparated("N0");
        }
        
        public void SetSeedsEarned(double seedsEarned) {
            // The earned amount gets a leading plus sign, unlike the total.
            this.seedsEarnedLabel.text = "+" + seedsEarned.ToDotSeparated("N0");
        }

        public void OnInAnimationStart() {
            this.uiCanvasGroup.alpha = 0;
        }

        public void ShowUiCanvasGroup() {
            // Fades alpha to 1 over one second, starting from the 0 set in OnInAnimationStart.
            this.uiCanvasGroup.DOFade(1, 1);
        }

        public override void OnPopupBackgroundClick() {
            // Nothing
        }

        public override void OnNativeBackButtonClick() {
            NativeBackButtonController.ShowQuitAlert();
        }
    }

}
