/*
 * Shows one booster in an inventory list and lets the player spend it. SetBoosterStaticModel must
 * come before Show, which fills the title, icon and text from that model and then calls
 * RefreshButton. RefreshButton sets the count, the colors and which button is visible from the
 * player's item and online state. OnButtonClick sends a consume call to the server. On success,
 * ApplyBooster changes the game model's booster end times or money, and ShowEffect plays a sound
 * and effect and hides the inventory popup. _quantity carries the count from the last refresh into
 * ApplyBooster.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Menu;
using Zaltanix.Core.Game.Notification;
using Zaltanix.Core.Game.Tween;
using Zaltanix.Core.Game.Utils;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.protocol;
using zaltanix.ui;
using DG.Tweening;
using TMPro;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WellFired.Shared;
using Zenject;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using zaltanix.corebase.sounds;
using zaltanix.corebase.user;
using Application = UnityEngine.Application;

namespace zaltanix.idlecats
{
	public class BoosterItemWidget : MonoBehaviour
	{
		[Inject] private IAssetProvider _assetProvider;
		/// <summary>
		/// Injected under the named id, so this field gets that specific GameDynamicModel binding;
		/// RefreshButton and ApplyBooster look items up in it by template id.
		/// </summary>
		[Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
		[Inject] private ColorLibrary _colorLibrary;
		[Inject] private UserController _userController;
		[Inject] private FarmSystem _farmSystem;
		[Inject] private ServerTimeController _serverTimeController;
		[Inject] private GameController _gameController;
		[Inject] private DiContainer _zenject;
		[Inject] private MenuProvider _menuProvider;
		[Inject] private MusicSystem _musicSystem;
		
		public TextMeshProUGUI title;
		public Image icon;
		
		public TextMeshProUGUI durationLabel;
		public TextMeshProUGUI earningsLabel;
		public TextMeshProUGUI descriptionLabel;
		
		public BasicButton useButton;
		public BasicButton disabledUseButton;

		public Image frame;
		public TextMeshProUGUI amountLabel;
		
		public TextMeshProUGUI requiresOnlineLabel;

		public BoosterStaticModel boosterStaticModel { get; private set; }
		
		/// <summary>
		/// Shared by all instances and loaded from the color library by the first Show, guarded by
		/// _isStaticInitialized; RefreshButton uses them, so calling it before any Show would apply
		/// unloaded colors.
		/// </summary>
		private static Color _frameEmptyColor;
		private static Color _frameDefaultColor;
		private static Color _requiresOnlineEmptyColor;
		private static Color _requiresOnlineDefaultColor;
		private static bool _isStaticInitialized;
		
		/// <summary>
		/// Set while a consume call is pending so repeated taps are ignored; cleared by either
		/// callback and by each Show.
		/// </summary>
		private bool _isProcessing;
		/// <summary>
		/// Item count seen at the last RefreshButton, 0 when the item is missing; ApplyBooster
		/// reads it to decide whether to remove the item locally.
		/// </summary>
		private int _quantity;
		
		public void SetBoosterStaticModel(BoosterStaticModel newBoosterStaticModel)
		{
			boosterStaticModel = newBoosterStaticModel;
		}

		public void Show()
		{
			gameObject.SetActive(true);
			_isProcessing = false;

			if (!_isStaticInitialized)
			{
				_frameDefaultColor = _colorLibrary.GetAssociatedColor("boosterItemWidgetFrameDefault");
				_frameEmptyColor = _colorLibrary.GetAssociatedColor("boosterItemWidgetFrameEmpty");
				_requiresOnlineDefaultColor = _colorLibrary.GetAssociatedColor("boosterRequiresOnlineDefault");
				_requiresOnlineEmptyColor = _colorLibrary.GetAssociatedColor("boosterRequiresOnlineEmpty");
				_isStaticInitialized = true;
			}
			
			// The enum name serves both as the localization key and as the item template id that
			// RefreshButton looks up.
			string id = boosterStaticModel.id.ToString();

			title.text = Language.Get(id, "BOOSTERS");
			icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(boosterStaticModel.icon);

			// Bolt boosters show a bonus line and a duration line; ULTRA_CAT, MANY_BIRD and
			// TIME_MACHINE show one description with the duration inserted. Any other id leaves
			// the three labels as they were and only logs an error.
			switch (boosterStaticModel.id)
			{
				case BoosterStaticModel.eBoosterId.BOLT_2:
				case BoosterStaticModel.eBoosterId.BOLT_4:
				case BoosterStaticModel.eBoosterId.BOLT_50:
					earningsLabel.text = string.Format(Language.Get("BO_EARNINGS", "BOOSTERS"), 
						boosterStaticModel.bonus.ToString("0.#"));
					durationLabel.text = boosterStaticModel.duration
						.ToLongReadableTime(1, TIME_UNIT.SECOND, TIME_UNIT.DAY).ToLower();
					earningsLabel.gameObject.SetActive(true);
					durationLabel.gameObject.SetActive(true);
					descriptionLabel.gameObject.SetActive(false);
					break;
				case BoosterStaticModel.eBoosterId.ULTRA_CAT:
				case BoosterStaticModel.eBoosterId.MANY_BIRD:
				case BoosterStaticModel.eBoosterId.TIME_MACHINE:
					descriptionLabel.text = string.Format(Language.Get(id + "_DESC", "BOOSTERS"),
						boosterStaticModel.duration.ToLongReadableTime(1, TIME_UNIT.SECOND, TIME_UNIT.DAY).ToLower());
					descriptionLabel.gameObject.SetActive(true);
					earningsLabel.gameObject.SetActive(false);
					durationLabel.gameObject.SetActive(false);
					break;
				default:
					Debug.LogError("Description not defined for the booster with id = " + boosterStaticModel.id);
					break;
			}

			RefreshButton();
		}

		public void RefreshButton()
		{
			ItemDynamicModel itemDynamicModel = _gameDynamicModel.GetItemByTemplateId(boosterStaticModel.id.ToString());
			// A missing item and a zero quantity are both treated as empty: count x0 and the empty
			// colors.
			bool hasItem = itemDynamicModel != null && itemDynamicModel.quantity > 0;

			if (hasItem)
			{
				_quantity = itemDynamicModel.quantity;
				amountLabel.text = "x" + _quantity;
				frame.color = _frameDefaultColor;
				requiresOnlineLabel.color = _requiresOnlineDefaultColor;
			}
			else
			{
				_quantity = 0;
				amountLabel.text = "x0";
				frame.color = _frameEmptyColor;
				requiresOnlineLabel.color = _requiresOnlineEmptyColor;
			}

			// When offline, both buttons are hidden and only the requires-online label shows,
			// still colored by the empty or filled state chosen above.
			if (_userController.View.Model.isOffline)
			{
				useButton.gameObject.SetActive(false);
				disabledUseButton.gameObject.SetActive(false);
				requiresOnlineLabel.gameObject.SetActive(true);
			}
			else
			{
				requiresOnlineLabel.gameObject.SetActive(false);

				if (hasItem)
				{
					useButton.gameObject.SetActive(true);
					disabledUseButton.gameObject.SetActive(false);
				}
				else
				{
					useButton.gameObject.SetActive(false);
					disabledUseButton.gameObject.SetActive(true);
				}
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			// Show and RefreshButton read boosterStaticModel without a null check, so a hidden
			// widget needs SetBoosterStaticModel again before its next Show.
			boosterStaticModel = null;
		}

		public void OnButtonClick()
		{
			if (_isProcessing)
			{
				return;
			}

			_isProcessing = true;

			// Kept in a local because Hide may clear the field before the server answers; the
			// callbacks apply and show the booster captured at click time.
			BoosterStaticModel tempBooster = boosterStaticModel;
			string boostId = tempBooster.id.ToString();

			CallConsumeBoost call = _zenject.Resolve<CallConsumeBoost>();
			call.boostId = boostId;
			// The first callback clears the flag, applies the booster and plays its effect; the
			// second only clears the flag, so no local state changes on that path.
			call.Call(delegate(CallBase callObject)
				{
					_isProcessing = false;
					
					ApplyBooster(tempBooster);
					ShowEffect(tempBooster);
				},
				delegate(CallBase callObject)
				{
					_isProcessing = false;
				});
		}

		private void ApplyBooster(BoosterStaticModel booster)
		{
			GameModel gameModel = _gameController.model;

			// The time machine credits the money the farms would earn from now until now plus its
			// duration. It then pulls every still-running booster end and the video power-up end
			// back by the same duration. E.g. duration 3600: an end at now+5000 moves to now+1400,
			// and an end at now+1000 moves to now-2600, already expired.
			if (booster.id == BoosterStaticModel.eBoosterId.TIME_MACHINE)
			{
				int timestampNow = _serverTimeController.GetServerTimestamp();
				int timestampNowWithDuration = timestampNow + booster.duration;

				// Add money earned
				double moneyEarned = _farmSystem.CalculateMoneyEarned(timestampNow, timestampNowWithDuration);
				gameModel.AddMoney(moneyEarned);

				// Modify other boosters end timestamp
				List<BoosterStaticModel.eBoosterId> keysArray = new List<BoosterStaticModel.eBoosterId>(gameModel.boosterEndTimestamps.Keys);
				
				for (int i = 0; i < keysArray.Count; i++)
				{
					BoosterStaticModel.eBoosterId id = keysArray[i];
					int boosterEndTimestamp = gameModel.boosterEndTimestamps[id];

					// Only boosters still running are shifted; expired ones keep their old
					// timestamps.
					if (boosterEndTimestamp > timestampNow)
					{
						gameModel.boosterEndTimestamps[id] -= booster.duration;
					}
				}

				// Modify the timestamp for the video power up
				if (gameModel.finishVideoPowerUpTimestamp > timestampNow)
				{
					gameModel.finishVideoPowerUpTimestamp -= booster.duration;
				}
			}
			else
			{
				int timestampNow = _serverTimeController.GetServerTimestamp();
				// Other boosters stack. A running one gets the duration added to its end;
				// otherwise the booster starts now. E.g. now 1000 and duration 600: an end of 1300
				// becomes 1900, and an end of 800 becomes 1600.
				int endTimestamp = gameModel.GetBoosterEndTimestamp(booster.id);

				if (endTimestamp > timestampNow)
				{
					gameModel.boosterEndTimestamps[booster.id] = gameModel.boosterEndTimestamps[booster.id] + booster.duration;
				}
				else
				{
					gameModel.boosterEndTimestamps[booster.id] = timestampNow + booster.duration;
				}
			}

			string boostId = booster.id.ToString();
			ItemDynamicModel itemDynamicModel = _gameDynamicModel.GetItemByTemplateId(boostId);

			// The item is removed locally only when it was the last one, judged by the quantity
			// from the last refresh. Higher counts come with the server's answer.
			if (itemDynamicModel != null && _quantity == 1)
			{
				_gameDynamicModel.RemoveItem(itemDynamicModel.id);
			}

			MainMenu mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
			mainMenu.RefreshBoosterInventoryNotificationIcon();

			// A widget hidden while the call was pending has no booster to show.
			if (boosterStaticModel != null)
			{
				RefreshButton();
			}
		}

		private void ShowEffect(BoosterStaticModel booster)
		{
			// Each known booster plays its own UI sound. Bolts play an effect at the money label's
			// height, bird and cat boosters play one at the main menu's origin, and the time
			// machine opens its loading screen instead. Any id, listed or not, still hides the
			// inventory popup.
			switch (booster.id)
			{
				case BoosterStaticModel.eBoosterId.BOLT_2:
					_musicSystem.PlayUISound("booster_x2");
					ShowBoltEffect(booster);
					break;
				case BoosterStaticModel.eBoosterId.BOLT_4:
					_musicSystem.PlayUISound("booster_x4");
					ShowBoltEffect(booster);
					break;
				case BoosterStaticModel.eBoosterId.BOLT_50:
					_musicSystem.PlayUISound("booster_x50");
					ShowBoltEffect(booster);
					break;
				case BoosterStaticModel.eBoosterId.MANY_BIRD:
					_musicSystem.PlayUISound("booster_birds");
					ShowCatEffect(booster);
					break;
				case BoosterStaticModel.eBoosterId.ULTRA_CAT:
					_musicSystem.PlayUISound("booster_cats");
					ShowCatEffect(booster);
					break;
				case BoosterStaticModel.eBoosterId.TIME_MACHINE:
					_musicSystem.PlayUISound("booster_time");
					TimeMachineLoadingScreen timeMachineLoadingScreen = _menuProvider.GetMenuNow<TimeMachineLoadingScreen>("TimeMachineLoadingScreen");
					timeMachineLoadingScreen.Show();
					break;
			}

			BoosterInventoryPopup boosterInventoryPopup =
				_menuProvider.GetMenuNow<BoosterInventoryPopup>("BoosterInventoryPopup");
			boosterInventoryPopup.Hide();
		}

		private void ShowBoltEffect(BoosterStaticModel booster)
		{
			// The effect is taken from the shared widget pool by the booster's fx name and
			// parented under the main menu. Position, scale and rotation are set here so the
			// effect does not depend on the object's earlier placement.
			UIPooledParticle particleObject = WidgetPool.instance.getObject(booster.fx).GetComponent<UIPooledParticle>();
			Transform particleTransform = particleObject.transform;

			MainMenu mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
			particleTransform.SetParent(mainMenu.transform);
			// x and z are zero; only y is copied from the money label's local position.
			particleTransform.localPosition = new Vector3(0f, mainMenu.moneyLabel.transform.localPosition.y, 0f);
			particleTransform.localScale = Vector3.one;
			particleTransform.rotation = Quaternion.identity;

			particleObject.effect.Play();
		}

		private void ShowCatEffect(BoosterStaticModel booster)
		{
			UIPooledParticle particleObject = WidgetPool.instance.getObject(booster.fx).GetComponent<UIPooledParticle>();
			Transform particleTransform = particleObject.transform;

			MainMenu mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
			particleTransform.SetParent(mainMenu.transform);
			particleTransform.localPosition = Vector3.zero;
			particleTransform.localScale = Vector3.one;
			particleTransform.rotation = Quaternion.identity;

			particleObject.effect.Play();
		}
	}
}
