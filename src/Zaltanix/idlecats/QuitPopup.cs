/*
 * Asks the player whether to quit the application, closing the app on accept. While it is open, an
 * active input filter is cleared: its clickable object, both touch callbacks and its list of
 * objects clickable without a callback are saved, then set to null. They are written back when the
 * popup starts closing. The filter state is restored only when a non-empty clickable object was
 * saved.
 */
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Builders.Components;
using Zaltanix.Core.Game.Controllers.Scenes;
using Zaltanix.Core.Game.Managers.Pools;
using zaltanix.corebase.user;
using UnityEngine;
using Zenject;

namespace zaltanix.idlecats
{
	public class QuitPopup : IdleCatsBasicPopup
	{
		private zaltanix.input.FilteredInputModule.OnTouchHandled savedOnTouchHandled;
		private zaltanix.input.FilteredInputModule.OnTouchUnhandled savedOnTouchUnhandled;
		private string[] clickableWithoutCallbackObjects;
		/// <summary>
		/// An empty string means nothing was saved, so the close handler leaves the filter as it
		/// is.
		/// </summary>
		private string savedClickableObject = string.Empty;
		
		public void OnPopupInAnimationStart()
		{
			if (_filteredInputModule.isFilterEnabled)
			{
				savedClickableObject = _filteredInputModule.clickableObject;
				savedOnTouchHandled = _filteredInputModule.onTouchHandled;
				savedOnTouchUnhandled = _filteredInputModule.onTouchUnhandled;
				clickableWithoutCallbackObjects = _filteredInputModule.clickableWithoutCallbackObjects;
				_filteredInputModule.clickableWithoutCallbackObjects = null;
				_filteredInputModule.onTouchHandled = null;
				_filteredInputModule.onTouchUnhandled = null;
				_filteredInputModule.clickableObject = null;
			}
			else
			{
				savedClickableObject = string.Empty;
			}
			base.OnPopupInAnimationStart();
		}
		
		public void OnPopupOutAnimationStart()
		{
			if (savedClickableObject != string.Empty)
			{
				_filteredInputModule.clickableObject = savedClickableObject;
				_filteredInputModule.onTouchHandled = savedOnTouchHandled;
				_filteredInputModule.onTouchUnhandled = savedOnTouchUnhandled;
				_filteredInputModule.clickableWithoutCallbackObjects = clickableWithoutCallbackObjects;
			}
			// Cleared after every close, so a later open without an active filter restores
			// nothing.
			savedClickableObject = string.Empty;
			base.OnPopupOutAnimationStart();
		}
		
		public void OnAcceptButtonClick()
		{
			// Application.Quit is ignored in the Unity editor, so Hide still closes the popup
			// there.
			Application.Quit();
			Hide();
		}

		public void OnLaterButtonClick()
		{
			Hide();
		}
	}
}
