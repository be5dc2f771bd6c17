/*
 * Shows one crop slot of a farm: a built crop with its level, capacity and capacity gain at the
 * next level, or an add icon for an empty slot, along with the price of the next level. The owner
 * sets the farm model, index and click callback before Show. The upgrade itself is left to the
 * owner through the click callback. Holding the button for half a second repeats that callback
 * every 0.1 s while the button stays enabled. The button state machine switches GameObjects only
 * on transitions, and Refresh resets it to NONE to force them to be applied again.
 */
using System;
using System.Collections;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats
{
	public class CropWidget : MonoBehaviour
	{
		public enum eButtonState : int
		{
			NONE = 0,
			ENABLED = 1,
			DISABLED = 2,
			COMPLETED = 3
		}

		public delegate void OnCropWidgetClick(CropWidget cropWidget);
		
		public Image icon;
		public GameObject builtContainer;
		public TextMeshProUGUI nameLabel;
		public TextMeshProUGUI capacityLabel;
		public TextMeshProUGUI nextLevelCapacityLabel;
		public TextMeshProUGUI levelLabel;
		
		public BasicButton upgradeButton;
		public BasicButton disabledUpgradeButton;
		public GameObject completedIconObject;
		
		[Inject] 
		private ColorLibrary _colorLibrary;
		
		[Inject] 
		private GameController _gameController;
		
		[Inject] 
		private IAssetProvider _assetProvider;

		/// <summary>
		/// Shared by all instances and loaded on the first Show.
		/// </summary>
		private static Color _addIconColor;
		private static bool _isStaticInitialized = false;

		public int index { get; private set; }
		public FarmModel farmModel { get; private set; }
		public double price { get; private set; }
		public int cropLevel { get; private set; }

		private OnCropWidgetClick _clickCallback;

		private eButtonState _buttonState;

		/// <summary>
		/// The index of the last entry in crop_max_plants, which is the highest level a crop can
		/// reach.
		/// </summary>
		private int _cropMaxLevel;

		/// <summary>
		/// Counts down from 0.5 s while the button is held; once it drops below zero, the hold has
		/// switched to repeat upgrades and the next click must be ignored.
		/// </summary>
		private float _holdTimeLeft;
		private Coroutine _refreshButtonHoldCoroutine;
		private bool _hasExitButton = false;

		public void SetFarmModel(FarmModel newFarmModel)
		{
			farmModel = newFarmModel;
		}

		public void SetIndex(int newIndex)
		{
			index = newIndex;
		}

		public void SetClickCallback(OnCropWidgetClick clickCallback)
		{
			_clickCallback = clickCallback;
		}

		public void Show()
		{
			gameObject.SetActive(true);
			_hasExitButton = false;

			// Stops a coroutine left running from an earlier use of this widget.
			StopRefreshButtonHold();

			if (!_isStaticInitialized)
			{
				_isStaticInitialized = true;
				_addIconColor = _colorLibrary.GetAssociatedColor("addCropIcon");
			}

			Refresh();
		}

		public void Refresh()
		{
			// A negative level means the slot is empty; level 0 is shown to the player as level 1.
			cropLevel = farmModel.GetCropLevel(index);
			_cropMaxLevel = farmModel.staticModel.crop_max_plants.Length - 1;

			FarmStaticModel staticModel = farmModel.staticModel;
			if (cropLevel >= 0)
			{
				builtContainer.SetActive(true);
				levelLabel.text = (cropLevel + 1).ToString();
				icon.sprite = _assetProvider.ProvideResourceByName<Sprite>($"icon_crop_{cropLevel + 1}");
				icon.color = Color.white;
				icon.SetNativeSize();
				double cropMaxPlants = staticModel.crop_max_plants[cropLevel];
				string capacityUnit;
				capacityLabel.text = string.Format(Language.Get("UI_CROP_WIDGET_CAPACITY", "UI"), cropMaxPlants.ToShortUnit(out capacityUnit) + capacityUnit);
				if (cropLevel < _cropMaxLevel)
				{
					double nextLevelCropMaxPlants = staticModel.crop_max_plants[cropLevel + 1];
					// For example, with capacities 100, 250 and 600, a level 0 crop shows a
					// capacity of 100 and a gain of 150.
					double capacityDifference = nextLevelCropMaxPlants - cropMaxPlants;
					string differenceUnit;
					nextLevelCapacityLabel.text = string.Format(Language.Get("UI_CROP_WIDGET_NEXT_LEVEL_CAPACITY", "UI"), capacityDifference.ToShortUnit(out differenceUnit) + differenceUnit);
				}
				else
				{
					nextLevelCapacityLabel.text = String.Empty;
				}
			}
			else
			{
				builtContainer.SetActive(false);
				icon.sprite = _assetProvider.ProvideResourceByName<Sprite>($"icon_add");
				icon.color = _addIconColor;
				icon.SetNativeSize();
				// With a level of -1 this reads entry 0, the capacity the first build would give.
				double nextLevelCropMaxPlants = staticModel.crop_max_plants[cropLevel + 1];
				string capacityUnit;
				capacityLabel.text = string.Format(Language.Get("UI_CROP_WIDGET_CAPACITY", "UI"), nextLevelCropMaxPlants.ToShortUnit(out capacityUnit) + capacityUnit);
			}

			// An empty slot at level -1 uses the key "CROP_0".
			nameLabel.text = Language.Get("CROP_" + (cropLevel + 1), "CROPS");

			RefreshPrice();

			_buttonState = eButtonState.NONE;
			RefreshButton();
		}

		public void Hide()
		{
			farmModel = null;
			_clickCallback = null;

			gameObject.SetActive(false);
			
			// Deactivating the GameObject stops its coroutines in Unity, so only the handle is
			// cleared here.
			_refreshButtonHoldCoroutine = null;
		}

		public void RefreshPrice()
		{
			// At the maximum level the price is not updated, and RefreshButton hides both buttons
			// there.
			if (cropLevel < _cropMaxLevel)
			{
				FarmStaticModel staticModel = farmModel.staticModel;
				// The price depends on the target level and on how many crops already reach it, so
				// each further crop at the same level can cost a different amount.
				double[] levelPrices = staticModel.crop_prices[cropLevel + 1];
				int numCropsAtLevel = farmModel.GetNumCropsAtLevel(cropLevel + 1);
				price = levelPrices[numCropsAtLevel];
				// The multiplier is a fraction taken off the price: 1000 with 0.2 gives 800.
				price = price - (price * farmModel.buildingCostMultiplier);

				string unit;
				string shortValue = price.ToShortUnit(out unit);
				if(!string.IsNullOrEmpty(unit))
					shortValue += " " + unit;
				upgradeButton.label.text = shortValue;
				disabledUpgradeButton.label.text = upgradeButton.label.text;
			}
		}

		public void RefreshButton()
		{
			// COMPLETED holds until Refresh resets the state to NONE.
			if (_buttonState == eButtonState.COMPLETED)
				return;
			
			if (cropLevel >= _cropMaxLevel)
			{
				_buttonState = eButtonState.COMPLETED;
				disabledUpgradeButton.gameObject.SetActive(false);
				upgradeButton.gameObject.SetActive(false);
				completedIconObject.SetActive(true);
				return;
			}
			else if(_buttonState == eButtonState.NONE)
			{
				// The completed icon is hidden only on the first pass after a reset; later
				// transitions between ENABLED and DISABLED leave it alone.
				completedIconObject.SetActive(false);
			}

			GameModel gameModel = _gameController.model;
			if (gameModel.currentMoney < price)
			{
				if (_buttonState != eButtonState.DISABLED)
				{
					_buttonState = eButtonState.DISABLED;
					disabledUpgradeButton.gameObject.SetActive(true);
					upgradeButton.gameObject.SetActive(false);
				}
			}
			else
			{
				if (_buttonState != eButtonState.ENABLED)
				{
					_buttonState = eButtonState.ENABLED;
					disabledUpgradeButton.gameObject.SetActive(false);
					upgradeButton.gameObject.SetActive(true);
				}
			}
		}

		public void OnButtonPointerDown()
		{
			_hasExitButton = false;
			// The handle stays set after release, so OnUpgradeButtonClick can tell whether the
			// hold had already started repeating.
			_refreshButtonHoldCoroutine = StartCoroutine(RefreshButtonHold());
		}
		
		public void OnButtonPointerUp()
		{
			// Stops the repeat upgrades but keeps the handle: the click that follows reads it.
			if (_refreshButtonHoldCoroutine != null)
			{
				StopCoroutine(_refreshButtonHoldCoroutine);
			}
		}
		
		public void OnButtonPointerExit()
		{
			// After the pointer leaves, the click that follows is ignored.
			_hasExitButton = true;
			StopRefreshButtonHold();
		}

		private IEnumerator RefreshButtonHold()
		{
			_holdTimeLeft = .5f;
			while (_holdTimeLeft >= 0)
			{
				yield return null;
				_holdTimeLeft -= Time.deltaTime;
			}

			// The loop ends only when _buttonState leaves ENABLED, so RefreshButton has to run
			// between steps, for example after money is spent.
			while (_buttonState == eButtonState.ENABLED)
			{
				Upgrade();
				yield return new WaitForSeconds(.1f);
			}
		}

		private void StopRefreshButtonHold()
		{
			if (_refreshButtonHoldCoroutine != null)
			{
				StopCoroutine(_refreshButtonHoldCoroutine);
				_refreshButtonHoldCoroutine = null;
			}
		}

		public void OnUpgradeButtonClick()
		{
			// A short tap of 0.2 s leaves 0.3 s on the timer and upgrades once; after a long hold
			// the timer is below zero and the click is dropped, because the repeats have already
			// upgraded.
			if((_refreshButtonHoldCoroutine != null && _holdTimeLeft <= 0) || _hasExitButton)
				return;

			StopRefreshButtonHold();

			Upgrade();
		}

		private void Upgrade()
		{
			if (_clickCallback != null)
			{
				_clickCallback(this);
			}
		}
		
		public void ShowUpgradeFx()
		{
			UIPooledParticle fx = WidgetPool.instance.getObject("FX_UpgradeButton").GetComponent<UIPooledParticle>();
			Transform fxtransform = fx.transform;
			// The pooled effect is attached to this widget and its scale and rotation reset, so it
			// appears on the upgrade button no matter how the pooled object was last placed.
			fxtransform.SetParent(transform);
			fxtransform.localPosition = upgradeButton.transform.localPosition;
			fxtransform.localScale = Vector3.one;
			fxtransform.rotation = Quaternion.identity;
			
			fx.effect.Play();
		}
	}
}
