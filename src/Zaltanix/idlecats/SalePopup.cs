/*
 * Shows an in-app sale offer. On opening it reads the static sale info and in-app data for the
 * sale set through SetSaleDynamicModel, and themes the popup by the sale's popup_color index. It
 * fills widget slots in order: an optional license, then research cards, then boosters, and hides
 * the rest, then shows the price and starts a countdown coroutine. Buying shows a wait popup and
 * locks gems while SalesSystem.Purchase runs. Success removes the sale, handles the local tier
 * sale, refreshes the affected research on every farm and closes; failure unlocks gems.
 * OnOutAnimationStart stops the countdown and clears the models, so SetSaleDynamicModel must be
 * called before each opening.
 */
using System.Collections;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Research;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.User.States.FarmState.Cats;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using zaltanix.corebase;
using zaltanix.coreserver.controllers;
using zaltanix.inapp;
using zaltanix.ui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats
{
	public class SalePopup : IdleCatsBasicPopup
	{
		public Image frame;
		public ScrollingEffectMgr patternScrollEffect;
		public Image titleFrame;
		public TextMeshProUGUI title;
		public Image multiplierFrame;
		public TextMeshProUGUI multiplierLabel;
		public Image illustration;
		public TextMeshProUGUI gemsLabel;
		public BasicButton buyButton;
		public TextMeshProUGUI timeLeftLabel;
		public SaleWidget licenseWidget;
		public GameObject fakeSaleWidget;
		public SaleWidget[] cardSaleWidgets;

		[Inject] private GameController _gameController;
		[Inject] private ServerTimeController _serverTimeController;
		[Inject] private GameStaticModel _gameStaticModel;
		[Inject] private IAssetProvider _assetProvider;
		[Inject] private ColorLibrary _colorLibrary;
		[Inject] private NativeInAppSystem _nativeInAppSystem;
		[Inject] private SalesSystem _salesSystem;
		[Inject] private MenuProvider _menuProvider;
		[Inject] private FarmSystem _farmSystem;
		[Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
		[Inject] private IWarehouse<ISale> _salesWarehouse;

		/// <summary>
		/// Looked up from saleDynamicModel's id and in_app in OnInAnimationStart, and set to null
		/// in OnOutAnimationStart.
		/// </summary>
		private SaleInfoStaticModel _saleInfoStaticModel;
		private InAppStaticModel _inAppStaticModel;
		/// <summary>
		/// Handle of the running countdown, kept so it can be stopped before a restart and on
		/// close.
		/// </summary>
		private Coroutine _refreshTimeLeftCoroutine;
		private Vector2 _uvOffset;
		private static Vector2 _uvAnimationRate = new Vector2(0, 1);

		/// <summary>
		/// The local sale tier, and the one sale from it picked by
		/// TaskCreateLocalSale.lastSaleIndex; both are resolved on opening and used after a
		/// purchase.
		/// </summary>
		private SaleTierStaticModel _localSaleTierStaticModel;
		private Sale _localSaleTierSale;

		/// <summary>
		/// Must be set before the popup opens, because OnInAnimationStart dereferences it straight
		/// away.
		/// </summary>
		public SaleDynamicModel saleDynamicModel { get; private set; }

		public void SetSaleDynamicModel(SaleDynamicModel newSaleDynamicModel)
		{
			this.saleDynamicModel = newSaleDynamicModel;
		}

		public void OnInAnimationStart()
		{
			this._saleInfoStaticModel = this._gameStaticModel.GetSaleInfo(this.saleDynamicModel.id);
			this._inAppStaticModel = this._gameStaticModel.GetInApp(this.saleDynamicModel.in_app);

			this._uvOffset = Vector2.zero;
			this.patternScrollEffect.StartAnimation();

			// The local sale is only resolved when the tier exists and lists sales; otherwise it
			// is null and the purchase path skips local sale handling.
			this._localSaleTierStaticModel = this._gameStaticModel.GetSaleTier("CATS_SALE_TIER_2");

			if (this._localSaleTierStaticModel != null && this._localSaleTierStaticModel.sales != null && this._localSaleTierStaticModel.sales.Length > 0)
			{
				// Picks the tier's sale at the index TaskCreateLocalSale last used and looks it up
				// in the sales warehouse.
				string saleId = this._localSaleTierStaticModel.sales[TaskCreateLocalSale.lastSaleIndex];
				this._localSaleTierSale = (Sale)this._salesWarehouse.Find(saleId);
			}
			else
			{
				this._localSaleTierSale = null;
			}

			// Title colors
			int popupColorIndex = this._saleInfoStaticModel.popup_color;

			// popup_color picks the gradient sprite, the title key, three color library entries
			// and the illustration by appending the index. For example, 2 gives gradient_2,
			// UI_SALE_POPUP_TITLE_2 and saleTitle2.
			this.frame.sprite = this._assetProvider.ProvideResourceByName<Sprite>("gradient_" + popupColorIndex, false, CleanType.ON_EXIT_SCENE);

			this.title.text = Language.Get("UI_SALE_POPUP_TITLE_" + popupColorIndex, "UI");
			this.titleFrame.color = this._colorLibrary.GetAssociatedColor("saleTitle" + popupColorIndex);
			this.multiplierFrame.color = this._colorLibrary.GetAssociatedColor("saleMultiplierFrame" + popupColorIndex);
			this.multiplierLabel.color = this._colorLibrary.GetAssociatedColor("saleMultiplierLabel" + popupColorIndex);

			// x_value fills the placeholder in the multiplier text.
			this.multiplierLabel.text = string.Format(Language.Get("UI_SALE_POPUP_MULTIPLIER", "UI"), this._saleInfoStaticModel.x_value);
			
			// Illustration
			this.illustration.sprite = this._assetProvider.ProvideResourceByName<Sprite>("Sales/icon_offer_illustration_" + popupColorIndex, false, CleanType.ON_EXIT_SCENE);

			// Gems
			int gemsAmount = this._inAppStaticModel.GetResourceAmount((int)ResourceTypes.EResourceType.ALPHACOINS);

			// The gem count is the in-app's ALPHACOINS resource amount, written dot-separated.
			this.gemsLabel.text = "+ " + gemsAmount.ToDotSeparated() + " " + Language.Get("gems", "RESOURCES");

			// cardIndex is the first free widget slot. With a license, slot 0 of cardSaleWidgets
			// is hidden and research cards start at 1; without one they start at 0.
			int cardIndex;

			// Licencia
			if (this._saleInfoStaticModel.has_pro_license)
			{
				GameConfigStaticModel gameConfigStaticModel = this._gameStaticModel.GetGameConfig();
				// The number in the license description is element 1 of the config's max_silos
				// array.
				int numAirports = gameConfigStaticModel.max_silos[1];
				
				this.licenseWidget.SetName(Language.Get("UI_SALE_POPUP_PRO_LICENSE_NAME", "UI"));
				this.licenseWidget.SetDescription(string.Format(Language.Get("UI_SALE_POPUP_PRO_LICENSE_DESCRIPTION", "UI"), numAirports));
				this.licenseWidget.Show();
				
				this.fakeSaleWidget.SetActive(true);
				cardIndex = 1;
				this.cardSaleWidgets[0].Hide();
			}
			else
			{
				this.licenseWidget.Hide();
				this.fakeSaleWidget.SetActive(false);
				cardIndex = 0;
			}

			// Tarjetas de investigaciones
			int researchAmount = 0;

			// Research cards take one slot each from cardIndex on. card_amounts is read with the
			// same index, so its first entries belong to the research cards.
			if (this._saleInfoStaticModel.card_ids != null)
			{
				researchAmount = this._saleInfoStaticModel.card_ids.Length;

				for (int i = 0; i < this._saleInfoStaticModel.card_ids.Length; i++)
				{
					SaleWidget card = this.cardSaleWidgets[cardIndex + i];
					int cardAmount = this._saleInfoStaticModel.card_amounts[i];
					string researchTemplateId = this._saleInfoStaticModel.card_ids[i];
					// Each card id resolves to the player's ResearchModel, which supplies the
					// icon, the name key and the description value. The icon is skipped when its
					// name is empty.
					ResearchModel researchModel = this._gameController.model.GetResearchByTemplateId(researchTemplateId);

					card.SetRarity(Language.Get("UI_SALE_POPUP_PREMIUM_RESEARCH_RARITY", "UI"));

					if (!string.IsNullOrEmpty(researchModel.staticModel.icon))
					{
						Sprite researchIcon = this._assetProvider.ProvideResourceByName<Sprite>(researchModel.staticModel.icon, false, CleanType.ON_EXIT_SCENE);
						card.SetIcon(researchIcon);
					}

					string cardName = "+" + cardAmount + " " + Language.Get(researchModel.templateId, "RESEARCHES");
					card.SetName(cardName);

					string description = string.Format(Language.Get(researchModel.templateId + "_DESC", "RESEARCHES"), researchModel.GetDescriptionValue());
					card.SetDescription(description);

					card.Show();
				}
			}

			// Boosters start after the research cards: a license plus 2 research cards puts the
			// first booster in slot 3.
			cardIndex += researchAmount;

			int boosterAmount = 0;

			// Boosters
			if (this._saleInfoStaticModel.boost_ids != null)
			{
				boosterAmount = this._saleInfoStaticModel.boost_ids.Length;

				for (int i = 0; i < this._saleInfoStaticModel.boost_ids.Length; i++)
				{
					SaleWidget card = this.cardSaleWidgets[cardIndex + i];
					// Booster amounts follow the research amounts in card_amounts, offset by
					// researchAmount. With 2 research cards, booster 0 reads card_amounts[2].
					int cardAmount = this._saleInfoStaticModel.card_amounts[researchAmount + i];
					string boosterTemplateId = this._saleInfoStaticModel.boost_ids[i];
					BoosterStaticModel booster = this._gameStaticModel.GetBooster(boosterTemplateId);

					card.SetRarity(Language.Get("UI_SALE_POPUP_BOOSTER_RARITY", "UI"));

					Sprite boosterIcon = this._assetProvider.ProvideResourceByName<Sprite>(booster.icon, false, CleanType.ON_EXIT_SCENE);
					card.SetIcon(boosterIcon);

					string cardName = "+" + cardAmount + " " + Language.Get(boosterTemplateId, "BOOSTERS");
					card.SetName(cardName);

					// The duration is written as readable time from seconds up to days and
					// lowercased. Line breaks are then replaced with spaces, so the description
					// has none.
					string description = string.Format(Language.Get(boosterTemplateId + "_DESC", "BOOSTERS"), booster.duration.ToLongReadableTime(1, TIME_UNIT.SECOND, TIME_UNIT.DAY).ToLower());
					description = description.Replace("\n", " ");
					card.SetDescription(description);

					card.Show();
				}
			}

			// Hides every slot past the last one filled, so widgets shown for an earlier sale with
			// more items do not stay visible.
			for (int i = cardIndex + boosterAmount; i < this.cardSaleWidgets.Length; i++)
			{
				SaleWidget widget = this.cardSaleWidgets[i];
				widget.Hide();
			}

			this.SetPrice();

			// A previous countdown is stopped first, so only one coroutine writes the label.
			this.StopRefreshTimeLeft();
			this._refreshTimeLeftCoroutine = this.StartCoroutine(RefreshTimeLeft());
		}

		public void OnOutAnimationStart()
		{
			this.StopRefreshTimeLeft();

			this.saleDynamicModel = null;
			this._saleInfoStaticModel = null;
			this._inAppStaticModel = null;
		}

		public void OnBuyButtonClick()
		{
			// Either callback hides the wait popup; only OnBuyFail unlocks gems.
			this.ShowWaitPopup();

			MainMenu mainMenu = this._menuProvider.GetMenuNow<MainMenu>("MainMenu");
			mainMenu.LockGems();

			this._salesSystem.Purchase(this.saleDynamicModel.id, this.OnBuySuccess, this.OnBuyFail);
		}

		private void ShowWaitPopup()
		{
			WaitPopup menu = this._menuProvider.GetMenuNow<WaitPopup>("WaitPopup");
			menu.SetDescriptionText(Language.Get("ME_WAIT_PURCHASE_DESC", "MESSAGES"));
			menu.Show();
		}

		private void OnBuySuccess(CallPurchaseSale call)
		{
			WaitPopup waitPopup = this._menuProvider.GetMenuNow<WaitPopup>("WaitPopup");
			waitPopup.Hide();

			// Spawns a pooled flying gems widget that starts at the popup's position.
			FlyingResourceWidget widget = WidgetPool.instance.getObject("FlyingGemsWidget", true).GetComponent<FlyingResourceWidget>();
			widget.Init(this.transform.position);

			MainMenu mainMenu = this._menuProvider.GetMenuNow<MainMenu>("MainMenu");
			mainMenu.RefreshBoosterInventoryNotificationIcon();

			// The bought sale leaves both the player's model and the warehouse before the local
			// tier sale is handled.
			this._gameDynamicModel.RemoveSale(this.saleDynamicModel.id);
			this._salesWarehouse.Unregister(this.saleDynamicModel.id);

			// If the bought sale is the local tier sale, a new local sale is created that ends one
			// day after server time (bought at T, it ends at T plus 24 hours). Otherwise the local
			// sale is added back to the model and registered in the warehouse.
			if (this._localSaleTierSale != null)
			{
				if (this._localSaleTierSale.Id == this.saleDynamicModel.id)
				{
					System.DateTime serverTime = this._serverTimeController.GetServerTime();
					System.DateTime endTime = serverTime.AddDays(1f);
					TaskCreateLocalSale.SetNewSale(this._localSaleTierStaticModel, endTime);
				}
				else
				{
					this._gameDynamicModel.sales.Add(this._localSaleTierSale.Id, this._localSaleTierSale.Data);
					this._salesWarehouse.RegisterAndResolve(this._localSaleTierSale.Id, this._localSaleTierSale);
				}
			}

			// CheckSale runs only after the sale list has been updated.
			mainMenu.CheckSale();

			// Premium researches are refreshed first, then each research card's type is refreshed
			// on every farm. A type shared by two cards is refreshed twice.
			this._gameController.RefreshPremiumResearches();

			if (this._saleInfoStaticModel.card_ids != null)
			{
				for (int i = 0; i < this._saleInfoStaticModel.card_ids.Length; i++)
				{
					string researchTemplateId = this._saleInfoStaticModel.card_ids[i];
					ResearchModel researchModel = this._gameController.model.GetResearchByTemplateId(researchTemplateId);
					this.RefreshResearches(researchModel.staticModel.type);
				}
			}

			this.Hide();
		}

		private void OnBuyFail()
		{
			WaitPopup waitPopup = this._menuProvider.GetMenuNow<WaitPopup>("WaitPopup");
			waitPopup.Hide();

			MainMenu mainMenu = this._menuProvider.GetMenuNow<MainMenu>("MainMenu");
			mainMenu.UnlockGems();
		}

		private void StopRefreshTimeLeft()
		{
			if (this._refreshTimeLeftCoroutine != null)
			{
				this.StopCoroutine(this._refreshTimeLeftCoroutine);
				this._refreshTimeLeftCoroutine = null;
			}
		}

		private IEnumerator RefreshTimeLeft()
		{
			// The starting value only lets the loop begin. Each pass computes end_time minus the
			// server timestamp, redraws the label and waits 0.2 seconds, and the loop ends after
			// the first pass that gets zero or less.
			int timeLeft = 1000;

			while (timeLeft > 0)
			{
				int currentTime = this._serverTimeController.GetServerTimestamp();
				timeLeft = this.saleDynamicModel.end_time - currentTime;
				this.timeLeftLabel.text = timeLeft.ToCronometer(TIME_UNIT.SECOND, TIME_UNIT.HOUR);

				yield return new WaitForSeconds(0.2f);
			}
		}

		/// <summary>
		/// Uses the store price when native in-apps are loaded and include the sku. A price of 0
		/// shows the free label, an empty currency symbol shows the store's own price string, and
		/// otherwise the label is the symbol plus priceValue. If the sku is not available, it falls
		/// back to "$ " plus the static pseudoprice.
		/// </summary>
		private void SetPrice()
		{
			string price;

			if (this._nativeInAppSystem.areNativeInAppsLoaded && this._nativeInAppSystem.nativeInApps.ContainsKey(this._inAppStaticModel.sku))
			{
				NativeInApp nativeInApp = this._nativeInAppSystem.nativeInApps[this._inAppStaticModel.sku];

				if (nativeInApp.priceValue == 0)
				{
					price = Language.Get("BU_SHOP_FREE", "BUILDER");
				}
				else if (string.IsNullOrEmpty(nativeInApp.currencySymbol))
				{
					price = nativeInApp.price;
				}
				else
				{
					price = nativeInApp.currencySymbol + " " + nativeInApp.priceValue.ToString();
				}
			}
			else
			{
				price = "$ " + this._inAppStaticModel.pseudoprice.ToDotSeparated();
			}

			this.buyButton.label.text = price;
		}

		/// <summary>
		/// Refreshes one research type on every farm model.
		/// </summary>
		private void RefreshResearches(ResearchStaticModel.eResearchType researchType)
		{
			for (int i = 0; i < this._farmSystem.modelManager.models.Count; i++)
			{
				FarmModel farmModel = this._farmSystem.modelManager.models[i];
				this._farmSystem.RefreshResearch(farmModel, researchType);
			}
		}
	}
}
