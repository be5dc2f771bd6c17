/*
 * Popup that reports money earned while away and offers to double it by watching a video. The
 * caller sets old money, elapsed time and earnings before it opens. OnInAnimationStart shows the
 * old money on the locked main-menu counter, preloads a video and fills the silo icons from the
 * elapsed time. OnVideoShown either closes the popup or adds the earnings once more. Continuing or
 * the back button launches a flying gold effect and hides the popup, while a background tap does
 * nothing.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Menu;
using Zaltanix.Core.Game.Notification;
using Zaltanix.Core.Game.Utils;
using zaltanix.corebase.sounds;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.protocol;
using zaltanix.ui;
using zaltanix.utils;
using zaltanix.video;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats
{
	public class WelcomeBackPopup : IdleCatsBasicPopup
	{
		public TextMeshProUGUI moneyEarnedLabel;
		public BasicButton multiplyButton;
		public TextMeshProUGUI multipliedTitle;
		public Image[] siloCapacityIcons;
		public GameObject multiplierWidget;

		[Inject] private GameController _gameController;
		[Inject] private ColorLibrary _colorLibrary;
		[Inject] private IAssetProvider _assetProvider;
		[Inject] private VideoAdSystem _videoSystem;
		[Inject] private MenuProvider _menuProvider;
		[Inject] private ServerTimeController _serverTimeController;

		/// <summary>
		/// Server time when the video started; OnVideoShown uses it to tell a quick failure from a
		/// late one.
		/// </summary>
		private int _videoStartTimestamp;

		private static Color _siloCapacityEmptyColor;
		private static Sprite _siloCapacityFullSprite;
		private static Sprite _siloCapacityEmptySprite;
		private static bool _isStaticInitialized;
		
		private int _timeLapsed;
		private double _moneyEarned;
		private bool _multiplierBought;
		private double _oldMoney;

		public void SetOldMoney(double newOldMoney)
		{
			_oldMoney = newOldMoney;
		}

		public void SetTimeLapsed(int newTimeLapsed)
		{
			_timeLapsed = newTimeLapsed;
		}

		public void SetMoneyEarned(double newMoneyEarned)
		{
			_moneyEarned = newMoneyEarned;
		}

		public void OnInAnimationStart()
		{
			if (!_isStaticInitialized)
			{
				_siloCapacityEmptyColor = _colorLibrary.GetAssociatedColor("siloCapacityEmpty");
				_siloCapacityFullSprite = _assetProvider.ProvideResourceByName<Sprite>("icon_deposit_full");
				_siloCapacityEmptySprite = _assetProvider.ProvideResourceByName<Sprite>("icon_deposit_empty");

				_isStaticInitialized = true;
			}

			MainMenu mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
			mainMenu.SetMoney(_oldMoney);
			mainMenu.LockMoney();
			
			// Reset on each opening, so a doubling from an earlier showing does not carry over.
			_multiplierBought = false;

			_videoSystem.PreloadVideo();

			float durationOfSilo = _gameController.GetSiloDuration();
			int maxSilos = _gameController.model.silos.silos;

			// The filled icons track silo time still unused. With 5 icons, 5 silos and a 3600 s
			// silo duration, 5400 s away gives percentageFull 1.5, totalFull 1, totalEmpty 3 and
			// percentageIcon 0.5. Icons 0 to 2 are then full, icon 3 is half and icon 4 is empty.
			float percentageFull = (float)_timeLapsed / durationOfSilo;
			int totalFull = Mathf.FloorToInt(percentageFull);
			int totalEmpty = Mathf.Clamp(siloCapacityIcons.Length - 1 - totalFull, 0, maxSilos - 1);
			float percentageIcon = 0;

			// Once percentageFull reaches maxSilos minus one, no partly filled icon is drawn.
			if (percentageFull < maxSilos - 1)
			{
				percentageIcon = 1f - (percentageFull - Mathf.Floor(percentageFull));
			}

			for (int i = 0; i < totalEmpty; i++)
			{
				Image capacityIcon = siloCapacityIcons[i];
				capacityIcon.fillAmount = 1f;
			}

			int firstHalfIndex = totalEmpty;

			if (percentageIcon > 0)
			{
				firstHalfIndex++;
				Image capacityIcon = siloCapacityIcons[totalEmpty];
				capacityIcon.fillAmount = percentageIcon;
			}

			for (int i = firstHalfIndex; i < siloCapacityIcons.Length; i++)
			{
				Image capacityIcon = siloCapacityIcons[i];
				capacityIcon.fillAmount = 0f;
			}

			RefreshWelcomeBackMultiplier();
		}

		private void RefreshWelcomeBackMultiplier()
		{
			if (_multiplierBought)
			{
				string tmpUnit;
				string text = (_moneyEarned * 2).ToLongUnit(out tmpUnit);

				multiplyButton.gameObject.SetActive(false);
				multipliedTitle.gameObject.SetActive(true);
				multiplierWidget.SetActive(true);

				// ToLongUnit returns the number text and puts its unit in tmpUnit; both are passed
				// to the localized format as arguments 0 and 1.
				moneyEarnedLabel.text = string.Format(Language.Get("UI_WELCOME_BACK_POPUP_MONEY_EARNED_MULTIPLIED"), text,
					tmpUnit);
			}
			else
			{
				string tmpUnit;
				string text = _moneyEarned.ToLongUnit(out tmpUnit);

				multiplyButton.gameObject.SetActive(true);
				multipliedTitle.gameObject.SetActive(false);
				multiplierWidget.SetActive(false);

				moneyEarnedLabel.text = string.Format(Language.Get("UI_WELCOME_BACK_POPUP_MONEY_EARNED"), text,
					tmpUnit);
			}
		}

		public void OnMultiplyButtonClick()
		{
			_videoStartTimestamp = _serverTimeController.GetServerTimestamp();
			// OnVideoShown receives the video's success flag when it ends.
			_videoSystem.ShowVideo("welcome_back", OnVideoShown);
		}

		public void OnContinueButtonClick()
		{
			// Once isVisible is false, further continue or back presses are ignored, so the flying
			// gold launches only once.
			if (!isVisible)
			{
				return;
			}

			ShowFlyingResources();
			Hide();
		}

		/// <summary>
		/// Left empty, so tapping the background keeps the popup open.
		/// </summary>
		public override void OnPopupBackgroundClick()
		{
			
		}

		public override void OnNativeBackButtonClick()
		{
			OnContinueButtonClick();
		}

		private void MultiplyEarnings()
		{
			// Stops a second doubling, e.g. from a second completed video.
			if (_multiplierBought)
			{
				return;
			}
			
			_multiplierBought = true;
			
			GameModel gameModel = _gameController.model;
			
			// Adds one more copy of the earnings. The label then shows twice _moneyEarned, as
			// TaskShowWelcomeBackPopup credited the base amount before the popup opened.
			gameModel.AddMoney(_moneyEarned);

			RefreshWelcomeBackMultiplier();
		}

		private void OnVideoShown(bool success)
		{
			// A failed video closes the popup only if it fails within 15 seconds of starting; a
			// later failure, like a success, still doubles. E.g. with a start at 1000, a failure
			// at 1010 closes the popup, but a failure at 1015 doubles.
			if (!success && _videoStartTimestamp + 15 > _serverTimeController.GetServerTimestamp())
			{
				ShowFlyingResources();
				Hide();
			}
			else
			{
				MultiplyEarnings();
			}
		}

		private void ShowFlyingResources()
		{
			MainMenu mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
			mainMenu.LockMoney();

			// The gold widget comes from the shared pool and starts at the popup's world position.
			FlyingResourceWidget flyingObject =
				WidgetPool.instance.getObject("FlyingGoldWidget").GetComponent<FlyingResourceWidget>();
			flyingObject.Init(transform.position);
		}
	}
}
