/*
 * Toggles its game object through the isShown flag. Show and Hide return early when the flag
 * already matches, while ForceHide clears the flag and deactivates the object whatever the flag
 * holds.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Menu;
using Zaltanix.Core.Game.Notification;
using Zaltanix.Core.Game.Tween;
using Zaltanix.Core.Game.Utils;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WellFired.Shared;
using Zenject;

namespace zaltanix.idlecats
{
	public class BoosterBonusWidget : MonoBehaviour
	{
		public Image icon;
		public TextMeshProUGUI timeLeftLabel;

		public bool isShown { get; private set; }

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

		public void ForceHide()
		{
			isShown = false;

			gameObject.SetActive(false);
		}
	}
}
