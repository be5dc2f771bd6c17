/*
 * Lets the player build silos, which add away time, and buy a pro license that raises the silo
 * cap. The cap comes from gameConfig.max_silos: index 0 without the PRO_LICENSE research level and
 * index 1 with it. OnInAnimationStart loads the shared colors and sprites once, resolves the
 * research and its in-app model, then draws the license, the silo row and the license price.
 * _buttonState records which build-button layout is shown. RefreshSilosUI sets the terminal states
 * COMPLETED or REQUIRES_PRO_LICENSE, while the per-frame RefreshButton only switches between
 * ENABLED and DISABLED as money changes.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Zenject;
using zaltanix.corebase;
using zaltanix.inapp;

namespace zaltanix.idlecats
{
	public class SilosPopup : IdleCatsBasicPopup {
		public enum eButtonState {
			NONE,
			COMPLETED,
			REQUIRES_PRO_LICENSE,
			ENABLED,
			DISABLED
		}

		public Image[] siloCapacityIcons;
		public TextMeshProUGUI maxAwayTimeLabel;
		public UnityEngine.UI.Slider maxAwayTimeBar;
		public TextMeshProUGUI siloDescriptionLabel;
		public BasicButton buildSiloButton;
		public BasicButton disabledBuildSiloButton;
		public Image buildCompletedIcon;

		public TextMeshProUGUI requiresProLicenseTitle;

		public Image licenseFrame;
		public Image licenseIcon;
		public TextMeshProUGUI licenseNameLabel;
		public TextMeshProUGUI licenseDescriptionLabel;

		public GameObject proLicenseWidget;
		public BasicButton buyLicenseButton;
		public TextMeshProUGUI proLicenseDescriptionLabel;

		[Inject]
		private GameController _gameController;
		
		[Inject]
		private GameStaticModel _gameStaticModel;
		
		[Inject]
		private FarmSystem _farmSystem;

		[Inject]
		private MapSystem _mapSystem;
		
		[Inject]
		private ColorLibrary _colorLibrary;
		
		[Inject]
		private IAssetProvider _assetProvider;
		
		[Inject]
		private NativeInAppSystem _nativeInAppSystem;

		[Inject]
		private InAppSystem _inAppSystem;
		
		[Inject]
		private zaltanix.ui.MenuProvider _menuProvider;

		/// <summary>
		/// These static fields are shared by every instance and are filled once, guarded by
		/// _isStaticInitialized.
		/// </summary>
		private static Color _siloCapacityEmptyColor;
		private static Color _licenseFrameStandardColor;
		private static Color _licenseFrameProColor;
		private static Color _licenseLabelStandardColor;
		private static Color _licenseLabelProColor;
		
		private static Sprite _siloCapacityFullSprite;
		private static Sprite _siloCapacityEmptySprite;
		private static bool _isStaticInitialized;
		
		/// <summary>
		/// The price of the next silo. RefreshSilosUI sets it, and RefreshButton and
		/// OnBuildSiloButtonClick compare it with current money.
		/// </summary>
		private double _buildSiloPrice;
		private ResearchModel _researchModel;
		private InAppStaticModel _inappModel;
		private eButtonState _buttonState;

		/// <summary>
		/// Requires _researchModel from OnInAnimationStart; a research level above zero selects
		/// max_silos[1].
		/// </summary>
		private int GetMaxSilos() {
			SilosModel silosModel = _gameController.model.silos;
			GameConfigStaticModel gameConfig = _gameStaticModel.GetGameConfig();
			
			if(_researchModel.level > 0) {
				return gameConfig.max_silos[1];
			} 
			
			return gameConfig.max_silos[0];
		}

		public void OnInAnimationStart() {
			if(!_isStaticInitialized) {
				_siloCapacityEmptyColor = _colorLibrary.GetAssociatedColor("siloCapacityEmpty");
				
				_licenseFrameStandardColor = _colorLibrary.GetAssociatedColor("licenseFrameStandard");
				_licenseFrameProColor = _colorLibrary.GetAssociatedColor("licenseFramePro");
				_licenseLabelStandardColor = _colorLibrary.GetAssociatedColor("licenseLabelStandard");
				_licenseLabelProColor = _colorLibrary.GetAssociatedColor("licenseLabelPro");
				_siloCapacityFullSprite = _assetProvider.ProvideResourceByName<Sprite>("icon_deposit_full");
				_siloCapacityEmptySprite = _assetProvider.ProvideResourceByName<Sprite>("icon_deposit_empty");
				_isStaticInitialized = true;
			}
			
			_researchModel = _gameController.model.GetResearchByTemplateId("PRO_LICENSE");
			// An empty in_app string leaves _inappModel null.
			if(!string.IsNullOrEmpty(_researchModel.staticModel.in_app)) {
				_inappModel = _gameStaticModel.GetInApp(_researchModel.staticModel.in_app);
			} else {
				_inappModel = null;
			}

			GameConfigStaticModel gameConfig = _gameStaticModel.GetGameConfig();
			this.proLicenseDescriptionLabel.text = string.Format(Language.Get("UI_SILOS_POPUP_LICENSE_DESCRIPTION", "UI"), gameConfig.max_silos[1]);

			// Resetting to NONE makes RefreshButton apply button visibility again instead of
			// keeping the state from a previous opening.
			this._buttonState = eButtonState.NONE;
			RefreshLicense();
			RefreshSilosUI();
			SetLicensePrice();
		}

		private void Update() {
			this.RefreshButton();
		}

		private void RefreshLicense() {
			GameConfigStaticModel gameConfig = _gameStaticModel.GetGameConfig();
			SilosModel silosModel = _gameController.model.silos;
			
			if(_researchModel.level > 0) {
				//PRO license
				
				//Name / description
				licenseNameLabel.text = Language.Get("UI_SILOS_POPUP_PRO_LICENSE", "UI");
				licenseNameLabel.color = _licenseLabelProColor;
				licenseDescriptionLabel.text = string.Format(Language.Get("UI_SILOS_POPUP_LICENSE_DESCRIPTION", "UI"), gameConfig.max_silos[1]);
				licenseDescriptionLabel.color = _licenseLabelProColor;
				licenseFrame.color = _licenseFrameProColor;
				licenseIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_license_pro");
				
				proLicenseWidget.SetActive(false);
			} else {
				//Standard license.

				//Name / description
				licenseNameLabel.text = Language.Get("UI_SILOS_POPUP_STANDARD_LICENSE", "UI");
				licenseNameLabel.color = _licenseLabelStandardColor;
				licenseDescriptionLabel.text = string.Format(Language.Get("UI_SILOS_POPUP_LICENSE_DESCRIPTION", "UI"), gameConfig.max_silos[0]);
				licenseDescriptionLabel.color = _licenseLabelStandardColor;
				licenseFrame.color = _licenseFrameStandardColor;
				licenseIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_license_basic");
				
				proLicenseWidget.SetActive(true);
			}
		}
		
		private void RefreshSilosUI() {
			GameConfigStaticModel gameConfig = _gameStaticModel.GetGameConfig();
			GameModel gameModel = _gameController.model;
			SilosModel silosModel = gameModel.silos;

			float maxSilosTimeInSeconds = _gameController.GetTotalSilosDuration();
			maxAwayTimeLabel.text = maxSilosTimeInSeconds.ToLongReadableTime();

			// The bar is scaled against the pro cap even on a standard license, so COMPLETED is
			// reached only at max_silos[1]; with caps of 3 and 6 and 3 silos, the value is 0.5.
			int maxSilos = gameConfig.max_silos[1];
			maxAwayTimeBar.value = (float)silosModel.silos / (float)maxSilos;
			
			//Silos capacity icons:
			for(int i = 0; i < silosModel.silos; ++i) {
				Image image = this.siloCapacityIcons[i];
				image.sprite = _siloCapacityFullSprite;
				image.color = Color.white;
			}
			for(int i = silosModel.silos; i < siloCapacityIcons.Length; ++i) {
				Image image = this.siloCapacityIcons[i];
				image.sprite = _siloCapacityEmptySprite;
				image.color = _siloCapacityEmptyColor;
			}

			if(maxAwayTimeBar.value >= 1f) {
				//Max silos reached text:
				this._buttonState = eButtonState.COMPLETED;
				this.siloDescriptionLabel.text = Language.Get("UI_SILOS_POPUP_SILO_DESCRIPTION_MAX","UI");
				this.buildCompletedIcon.gameObject.SetActive(true);
				this.buildSiloButton.gameObject.SetActive(false);
				this.disabledBuildSiloButton.gameObject.SetActive(false);
				this.requiresProLicenseTitle.gameObject.SetActive(false);
			} else {
				//Add silos UI
				this.siloDescriptionLabel.text = string.Format(
					Language.Get("UI_SILOS_POPUP_SILO_DESCRIPTION", "UI"),
					_gameController.GetSiloDuration().ToShortReadableTime());

				this.buildCompletedIcon.gameObject.SetActive(false);

				// At the standard cap without the license, both build buttons are hidden and the
				// pro-license title is shown instead.
				if(silosModel.silos >= gameConfig.max_silos[0] && _researchModel.level <= 0) {
					this._buttonState = eButtonState.REQUIRES_PRO_LICENSE;
					this.buildSiloButton.gameObject.SetActive(false);
					this.disabledBuildSiloButton.gameObject.SetActive(false);
					this.requiresProLicenseTitle.gameObject.SetActive(true);
				} else {
					this.requiresProLicenseTitle.gameObject.SetActive(false);

					//Build new silos 
					int priceIndex = Mathf.Min(silosModel.silos, gameConfig.silo_prices.Length - 1);
					this._buildSiloPrice = gameConfig.silo_prices[priceIndex];
					string unitName;
					this.buildSiloButton.label.text = _buildSiloPrice.ToShortUnit(out unitName) + unitName;
					this.disabledBuildSiloButton.label.text = this.buildSiloButton.label.text;

					this.RefreshButton();
				}
			}
		}

		public void OnBuildSiloButtonClick() {
			GameModel gameModel = _gameController.model;
			SilosModel silosModel = gameModel.silos;
			int maxSilos = GetMaxSilos();
			// The cap and the price are checked again here, rather than relying on which button
			// happens to be visible.
			if(silosModel.silos >= maxSilos) {
				return;
			}
			
			if(_gameController.model.currentMoney < _buildSiloPrice) {
				//UI: you can't buy this, not enough money.
				return;
			}
			
			// NONE makes the RefreshButton call inside RefreshSilosUI show the correct button for
			// the new price.
			this._buttonState = eButtonState.NONE;

			silosModel.silos++;
			gameModel.currentMoney -= this._buildSiloPrice;
			// The new silo's zero-based index.
			_mapSystem.RefreshMapSilo(silosModel.silos - 1);
			
			RefreshSilosUI();
		}

		public void OnBuyLicenseButtonClick() {

			this.ShowWaitPopup();
			
			_inAppSystem.Purchase(_inappModel, "PRO_LICENSE", delegate(coreserver.calls.inapp.CallInApp callInApp) {
				WaitPopup waitPopup = _menuProvider.GetMenuNow<WaitPopup>("WaitPopup");
				waitPopup.Hide();

				// Premium researches are refreshed before the redraw, which reads
				// _researchModel.level to choose the license texts and the cap.
				_gameController.RefreshPremiumResearches();

				this._buttonState = eButtonState.NONE;
				this.RefreshLicense();
				this.RefreshSilosUI();
			});
		}

		private void ShowWaitPopup() {
			WaitPopup waitPopup = _menuProvider.GetMenuNow<WaitPopup>("WaitPopup");
			waitPopup.SetDescriptionText(Language.Get("ME_WAIT_PURCHASE_DESC", "MESSAGES"));
			waitPopup.Show();
		}

		private void SetLicensePrice() {
			string languagePrice;
			// A loaded store price shows the free text when priceValue is zero, the raw price
			// string when there is no currency symbol, and otherwise the symbol plus the value. If
			// the store price is not loaded, "$ " and the pseudoprice are shown.
			if(_nativeInAppSystem.areNativeInAppsLoaded && _nativeInAppSystem.nativeInApps.ContainsKey(_inappModel.sku)) {
				NativeInApp nativeInApp = _nativeInAppSystem.nativeInApps[_inappModel.sku];
				if(nativeInApp.priceValue == 0) {
					languagePrice = Language.Get("UI_SHOP_FREE", "UI");
				} else if(string.IsNullOrEmpty(nativeInApp.currencySymbol)) {
					languagePrice = nativeInApp.price;
				} else {
					languagePrice = nativeInApp.currencySymbol + " " + nativeInApp.priceValue;
				}
			} else {
				languagePrice = "$ " + _inappModel.pseudoprice.ToDotSeparated();
			}

			this.buyLicenseButton.label.text = languagePrice;
		}

		private void RefreshButton() {
			GameModel gameModel = _gameController.model;
			// Returning early in the terminal states keeps per-frame calls from bringing back a
			// button that RefreshSilosUI hid.
			if(gameModel == null || this._buttonState == eButtonState.COMPLETED
				|| this._buttonState == eButtonState.REQUIRES_PRO_LICENSE) {
				return;
			}

			if(gameModel.currentMoney < this._buildSiloPrice) {
				// The GameObjects are toggled only when the state changes, not on every frame.
				if(this._buttonState != eButtonState.DISABLED) {
					this._buttonState = eButtonState.DISABLED;
				
					this.disabledBuildSiloButton.gameObject.SetActive(true);
					this.buildSiloButton.gameObject.SetActive(false);
				}
			} else {
				if(this._buttonState != eButtonState.ENABLED) {
					this._buttonState = eButtonState.ENABLED;

					this.disabledBuildSiloButton.gameObject.SetActive(false);
					this.buildSiloButton.gameObject.SetActive(true);
				}
			}
		}

	}
}
