using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using zaltanix.coreserver.calls;
using Zenject;

#if UNITY_ANDROID
using zaltanix.inapp;
#endif

namespace zaltanix.idlecats
{
	public class ShopPopup : IdleCatsBasicPopup {
		public ShopWidget[] shopWidgets;
		public BoosterShopWidget[] boosterShopWidgets;
		public TextMeshProUGUI requiresOnlineLabel;

		public GameObject shopWidgetsLayoutObject;
		public GameObject boosterShopWidgetsLayoutObject;

		public ShopTabButton[] tabButtons;

		public GameObject boltDescriptionWidget;
		public TextMeshProUGUI boltDescriptionLabel;

		public GameObject ancientSeedsDescriptionWidget;
		public TextMeshProUGUI ancientSeedsDescriptionLabel;

		[Inject]
		private GameStaticModel _gameStaticModel;
		
		[Inject]
		private zaltanix.corebase.user.UserController _userController;

		private ShopTabButton _selectedTabButton;
		private int _boosterShopWidgetCount;
		
		public void OnInAnimationStart() {
			if(_userController.View.Model.isOffline) {
				requiresOnlineLabel.gameObject.SetActive(true);
				shopWidgetsLayoutObject.SetActive(false);
				boosterShopWidgetsLayoutObject.SetActive(false);
				return;
			}
			
			requiresOnlineLabel.gameObject.SetActive(false);

			Dictionary<string, corebase.InAppStaticModel> inApps = _gameStaticModel.inApps;
			int shopWidgetCounter = 0;
			foreach(KeyValuePair<string, corebase.InAppStaticModel> pair in inApps) {
				corebase.InAppStaticModel model = pair.Value;
				if(model.category_id != 0) {
					continue;
				}

				ShopWidget shopWidget = shopWidgets[shopWidgetCounter];
				shopWidget.SetPurchaseCallback(OnShopWidgetPurchase);
				shopWidget.SetInAppStaticModel(model);
				shopWidget.Show();

				shopWidgetCounter++;
			}


			for(int i = shopWidgetCounter; i < this.shopWidgets.Length; ++i) {
				ShopWidget shopWidget = this.shopWidgets[i];
				shopWidget.Hide();
			}

			shopWidgetCounter = 0;
			foreach(KeyValuePair<string, BoosterStaticModel> pair in _gameStaticModel.boosters) {
				BoosterStaticModel model = pair.Value;

				BoosterShopWidget shopWidget = this.boosterShopWidgets[shopWidgetCounter];
				shopWidget.SetPurchaseCallback(OnShopWidgetPurchase);
				shopWidget.SetBoosterStaticModel(model);
				shopWidget.Show();

				shopWidgetCounter++;
			}

			this._boosterShopWidgetCount = shopWidgetCounter;
			for(int i = this._boosterShopWidgetCount; i < this.boosterShopWidgets.Length; ++i) {
				BoosterShopWidget shopWidget = this.boosterShopWidgets[i];
				shopWidget.Hide();
			}


			int tabIndex = 0;

			for(int i = 0; i < this.tabButtons.Length; ++i) {
				ShopTabButton tabButton = this.tabButtons[i];
				tabButton.SetIndex(i);
				tabButton.SetRadioButtonCallback(OnTabButtonClick);
				tabButton.Show();

				if(i != tabIndex) {
					tabButton.Deselect();
				}

			}

			this._selectedTabButton = null;
			this.OnTabButtonClick(this.tabButtons[tabIndex]);
		}

		private void OnTabButtonClick(RadioButton button) {
			ShopTabButton shopTabButton = (ShopTabButton)button;
			if(this._selectedTabButton == shopTabButton) return;

			if(this._selectedTabButton != null) {
				this._selectedTabButton.Deselect();
			}
			this._selectedTabButton = shopTabButton;
			shopTabButton.Select();

			if(shopTabButton.index == 0) {
				shopWidgetsLayoutObject.SetActive(true);
				boosterShopWidgetsLayoutObject.SetActive(false);
				boltDescriptionWidget.SetActive(false);
				ancientSeedsDescriptionWidget.SetActive(true);
			} else {
				shopWidgetsLayoutObject.SetActive(false);
				boosterShopWidgetsLayoutObject.SetActive(true);
				boltDescriptionWidget.SetActive(true);
				ancientSeedsDescriptionWidget.SetActive(false);
			}

			float boosterValueBonus = BoosterInventoryPopup.GetTotalBoosterValueBonus(_gameStaticModel);
			boltDescriptionLabel.text = string.Format(
				Language.Get("UI_BOOSTER_INVENTORY_POPUP_BOLT_DESCRIPTION", "UI"),
				Mathf.FloorToInt(boosterValueBonus).ToString());

			GameConfigStaticModel gameConfig = _gameStaticModel.GetGameConfig();
			ancientSeedsDescriptionLabel.text = string.Format(Language.Get("UI_PRESTIGE_POPUP_ANCIENT_SEEDS_INFO", "UI"), (gameConfig.ancient_seed_bonus*100f).ToString("N0"));
        }

		private void OnShopWidgetPurchase() {
			for (int item = 0; item < this._boosterShopWidgetCount; ++item) {
				BoosterShopWidget shopWidget = this.boosterShopWidgets[item];
				shopWidget.RefreshButton();
			}
		}

	}
}
