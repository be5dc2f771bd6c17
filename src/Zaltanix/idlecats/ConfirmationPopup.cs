/*
 * A reusable yes/no dialog: callers set the texts, the callbacks and which button the native back
 * button acts as, then show it. Each click hides the popup before running its callback, and a
 * background click counts as cancel.
 */
using UnityEngine;
using UnityEngine.Events;

using zaltanix.ui;

namespace zaltanix.idlecats
{
	public class ConfirmationPopup : IdleCatsBasicPopup
	{
		public TMPro.TextMeshProUGUI descriptionLabel;
		public BasicButton acceptButton;
		public BasicButton cancelButton;
		
		UnityAction _acceptCallback;
		UnityAction _cancelCallback;
		bool _isAcceptNativeBackButton;
		
		/// <summary>
		/// Clears both callbacks and resets the back button to cancel whenever the object is
		/// disabled, so a reused dialog never runs a previous caller's action.
		/// </summary>
		void OnDisable()
		{
			_acceptCallback = null;
			_cancelCallback = null;
			_isAcceptNativeBackButton = false;
			HideNow();
		}
		
		public void SetDescriptionText(string text)
		{
			descriptionLabel.text = text;
		}
		
		public void SetAcceptButtonText(string text)
		{
			acceptButton.label.text = text;
		}
		
		public void SetCancelButtonText(string text)
		{
			cancelButton.label.text = text;
		}
		
		public void SetAcceptButtonCallback(UnityAction callback)
		{
			_acceptCallback = callback;
		}
		
		public void SetCancelButtonCallback(UnityAction callback)
		{
			_cancelCallback = callback;
		}
		
		public void SetAcceptAsNativeBackButton()
		{
			_isAcceptNativeBackButton = true;
		}
		
		public void SetCancelAsNativeBackButton()
		{
			_isAcceptNativeBackButton = false;
		}

		public void OnAcceptButtonClick()
		{
			Hide();
			if (_acceptCallback != null)
				_acceptCallback();
		}
		
		public void OnCancelButtonClick()
		{
			Hide();
			if (_cancelCallback != null)
				_cancelCallback();
		}

		public override void OnPopupBackgroundClick()
		{
			OnCancelButtonClick();
		}
		
		/// <summary>
		/// The back button acts as accept only after SetAcceptAsNativeBackButton; otherwise it
		/// cancels.
		/// </summary>
		public override void OnNativeBackButtonClick()
		{
			if (_isAcceptNativeBackButton)
				OnAcceptButtonClick();
			else
				OnCancelButtonClick();
		}
	}
}
