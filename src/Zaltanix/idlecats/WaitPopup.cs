/*
 * Blocking wait popup with a text and a loading icon spinning at 100 degrees per second, scaled by
 * frame time. Background clicks do nothing, native back asks to quit, and disabling the popup
 * hides it immediately.
 */
using System.Diagnostics.CodeAnalysis;
using TMPro;
using UnityEngine;
using zaltanix.ui;

namespace zaltanix.idlecats
{
	public class WaitPopup : IdleCatsBasicPopup
	{
		public TextMeshProUGUI descriptionLabel;
		public RectTransform loadingIconTransform;
		public const float LOADING_ROTATION_SPEED = 100f;

		public void SetDescriptionText(string text) {
			this.descriptionLabel.text = text;
		}

		private void Update() {
			this.loadingIconTransform.Rotate(Vector3.forward * LOADING_ROTATION_SPEED * Time.deltaTime);
		}

		private void OnDisable() {
			//NOTE: to unlock touch while shutting down.
			HideNow();
		}

		public override void OnPopupBackgroundClick() {
			//do nothing; this popup cannot be hidden manually.
		}

		public override void OnNativeBackButtonClick() {
			ui.NativeBackButtonController.ShowQuitAlert();
		}
	}
}
