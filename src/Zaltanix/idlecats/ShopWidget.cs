/*
 * A shop entry that displays one in-app product and runs its purchase. After the static model, and
 * optionally a purchase callback, are set, Show fills the title and amount from the first resource
 * slot, an optional ancient seeds line from the second slot, the featured frame and the price. A
 * click shows a wait popup, locks gems in the main menu and starts the purchase. The result
 * callback hides the popup and, depending on the result code, reports an error, only unlocks gems,
 * or plays the reward flow and invokes the purchase callback. Hide clears the model and the
 * callback.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using zaltanix.ui;
using zaltanix.coreserver.calls.inapp;
using zaltanix.inapp;
using Zenject;
using System.Collections;
using zaltanix.corebase.user;
using zaltanix.corebase;

namespace zaltanix.idlecats
{
    public class ShopWidget : BasicButton
    {
        public TextMeshProUGUI title;
        public TextMeshProUGUI amountLabel;
        public TextMeshProUGUI ancientSeedsLabel;
        public Image featuredFrame;
        public TextMeshProUGUI featuredLabel;
        public TextMeshProUGUI priceLabel;

        [Inject] private IAssetProvider _assetProvider;
        [Inject] private InAppSystem _inAppSystem;
        [Inject] private NativeInAppSystem _nativeInAppSystem;
        [Inject] private ColorLibrary _colorLibrary;
        [Inject] private MenuProvider _menuProvider;
        [Inject] private GameController _gameController;
        [Inject] private UserController _userController;

        /// <summary>
        /// Invoked only on a successful purchase, either right away or after the ancient seeds
        /// delay.
        /// </summary>
        private OnPurchase _purchaseCallback;

        public InAppStaticModel inAppStaticModel 
        {
            get;
            private set;
        }

        public void SetPurchaseCallback(OnPurchase newPurchaseCallback)
        {
            _purchaseCallback = newPurchaseCallback;
        }

        public void SetInAppStaticModel(InAppStaticModel newInAppStaticModel) 
        {
            inAppStaticModel = newInAppStaticModel;
        }

        public void Show()
        {
            gameObject.SetActive(true);
            // Resource slot 0 sets the title and amount, and the featured key comes from the
            // model.
            InitCommon(inAppStaticModel.GetResourceType(0), inAppStaticModel.GetResourceAmount(0), inAppStaticModel.featured);

            // The extra line appears only when slot 1 is ancient seeds with a positive amount.
            if (inAppStaticModel.GetResourceType(1) == "ancient_seeds" && inAppStaticModel.GetResourceAmount(1) > 0)
            {
                ancientSeedsLabel.gameObject.SetActive(true);
                ancientSeedsLabel.text = string.Format(Language.Get("UI_SHOP_WIDGET_ANCIENT_SEEDS", "UI"), inAppStaticModel.GetResourceAmount(1).ToDotSeparated());
            }
            else
            {
                ancientSeedsLabel.gameObject.SetActive(false);
            }
            
            icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(inAppStaticModel.icon, false, CleanType.ON_EXIT_SCENE);

            SetPrice();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            inAppStaticModel = null;
            _purchaseCallback = null;
        }

        private void InitCommon(string resourceId, int amount, string featured)
        {            
            title.text = Language.Get(resourceId, "RESOURCES");
            amountLabel.text = amount.ToDotSeparated();

            // The featured string is used both as a ColorLibrary key for the frame colour and as a
            // localisation key. A null or empty value hides the frame.
            if (!string.IsNullOrEmpty(featured))
            {
                featuredFrame.gameObject.SetActive(true);
                featuredFrame.color = _colorLibrary.GetAssociatedColor(featured);
                featuredLabel.text = Language.Get(featured, "UI");
            }
            else
            {
                featuredFrame.gameObject.SetActive(false);
            }
        }

        private void SetPrice()
        {
            string price;

            // Store prices are used only when the native catalogue has loaded and contains this
            // sku. Otherwise the model's pseudoprice is shown.
            if (_nativeInAppSystem.areNativeInAppsLoaded && _nativeInAppSystem.nativeInApps.ContainsKey(inAppStaticModel.sku))
            {
                NativeInApp nativeInApp = _nativeInAppSystem.nativeInApps[inAppStaticModel.sku];

                // A store price of zero shows the localised free label instead of a number.
                if (nativeInApp.priceValue == 0)
                {
                    price = Language.Get("UI_SHOP_FREE", "UI");
                }
                else
                {
                    // Without a currency symbol, the store's own formatted price string is shown
                    // as is. Otherwise the symbol and numeric value are joined with a space, so
                    // "€" and 5 give "€ 5".
                    if (string.IsNullOrEmpty(nativeInApp.currencySymbol))
                    {
                        price = nativeInApp.price;
                    }
                    else
                    {
                        price = nativeInApp.currencySymbol + " " + nativeInApp.priceValue;
                    }
                }
            }
            else
            {
                // Fallback example: a pseudoprice of 5 shows "$ 5".
                price = "$ " + inAppStaticModel.pseudoprice.ToDotSeparated();
            }

            priceLabel.text = price;
        }

        public void OnButtonClick()
        {
            // The order is wait popup, gem lock, then purchase. OnInAppPurchaseFinished hides the
            // popup whatever the result.
            ShowWaitPopup();

            MainMenu mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
            mainMenu.LockGems();

            _inAppSystem.Purchase(inAppStaticModel, "Shop", OnInAppPurchaseFinished);
        }
        
        private void ShowWaitPopup()
        {
            WaitPopup waitPopup = _menuProvider.GetMenuNow<WaitPopup>("WaitPopup");
            waitPopup.SetDescriptionText(Language.Get("ME_WAIT_PURCHASE_DESC", "MESSAGES"));
            waitPopup.Show();
        }

        private void OnInAppPurchaseFinished(CallInApp call)
        {
            WaitPopup waitPopup = _menuProvider.GetMenuNow<WaitPopup>("WaitPopup");
            waitPopup.Hide();

            // Result 2 unlocks gems and shows the error popup, -1 only unlocks gems, and 1 runs
            // the reward flow. Any other value only hides the wait popup.
            switch (call.result)
            {
                case 2:
                    MainMenu mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
                    mainMenu.UnlockGems();

                    OnPurchaseError(Language.Get("ME_ERROR_INAPP_PURCHASE_DESC", "MESSAGES"));
                    break;
                case -1:
                    mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
                    mainMenu.UnlockGems();
                    break;
                case 1:
                    if (inAppStaticModel.GetResourceType(1) == "ancient_seeds" && inAppStaticModel.GetResourceAmount(1) > 0)
                    {
                        // The controller's current amount minus the reward is passed as the amount
                        // before the grant. Example: holding 250 with a reward of 50 passes 50 and
                        // 200 to the arcane loading.
                        int ancientSeedsReward = inAppStaticModel.GetResourceAmount(1);
                        int oldAncientSeedsAmount = _userController.GetResourceAmount("ancient_seeds");
                        int ancientSeedsAmount = oldAncientSeedsAmount - ancientSeedsReward;

                        _gameController.ShowArcaneLoading(ancientSeedsReward, ancientSeedsAmount);

                        // Started by name. The coroutine delays the flying gems and the purchase
                        // callback by 11 seconds.
                        StartCoroutine("WaitAndShowFlyingGems");
                    }
                    else
                    {
                        ShowFlyingGems();

                        if (_purchaseCallback != null)
                        {
                            _purchaseCallback();
                        }
                    }

                    break;
            }
        }

        IEnumerator WaitAndShowFlyingGems()
        {
            // Deactivating the widget during this wait stops the coroutine, and the gems and
            // callback are then skipped.
            yield return new WaitForSeconds(11f);
            
            ShowFlyingGems();

            if (_purchaseCallback != null)
            {
                _purchaseCallback();
            }
        }

        private void OnPurchaseError(string description)
        {
            LabelPopup labelPopup = _menuProvider.GetMenuNow<LabelPopup>("LabelPopup");
            labelPopup.SetTitleText(Language.Get("UI_LABEL_POPUP_TITLE", "UI"));
            labelPopup.SetDescriptionText(description);
            labelPopup.Show();
        }

        private void ShowFlyingGems()
        {
            // The gems are taken from the widget pool and start from this widget's world position.
            FlyingResourceWidget flyingResourceWidget = WidgetPool.instance.getObject("FlyingGemsWidget", true).GetComponent<FlyingResourceWidget>();
            flyingResourceWidget.Init(transform.position);
        }

        public delegate void OnPurchase();
    }
}
