/*
 * Shows one booster for sale. A caller sets the booster model and, optionally, a purchase
 * callback, then calls Show. Show looks up the in-game purchase entry by the name of the booster
 * id, then fills in the title, the inherited icon, the earnings and duration or a description, and
 * the price. The active or the disabled purchase button is shown depending on the player's "gems"
 * compared with that price. A click starts the purchase and plays an effect, and the result
 * handler shows an error popup, does nothing, or celebrates and calls the callback. Hide clears
 * the model, the entry and the callback.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model;
using Zaltanix.Core.Game.DataStructures;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.inapp;
using zaltanix.inapp;
using zaltanix.injection;
using zaltanix.ui;
using TMPro;
using UnityEngine;
using Zenject;
using CallInGame = zaltanix.coreserver.calls.inapp.CallInGame;

namespace zaltanix.idlecats {
    public class BoosterShopWidget : BasicButton {
        /// <summary>
        /// Called with no arguments only after a purchase returns result 1.
        /// </summary>
        public delegate void OnPurchase();

        public TextMeshProUGUI title;
        public TextMeshProUGUI durationLabel;
        public TextMeshProUGUI earningsLabel;
        public TextMeshProUGUI descriptionLabel;
        public BasicButton purchaseButton;
        public BasicButton disabledPurchaseButton;

        [Inject]
        private IAssetProvider _assetProvider;

        [Inject]
        private UserController _userController;

        [Inject]
        private GameStaticModel _gameStaticModel;

        [Inject]
        private InGameSystem _inGameSystem;

        [Inject]
        private MenuProvider _menuProvider;

        /// <summary>
        /// Set by Show. RefreshButton and OnButtonClick read its cost_amount without a null check,
        /// so they need Show to have run since the last Hide.
        /// </summary>
        private InGameStaticModel _inGameStaticModel;
        private OnPurchase _purchaseCallback;

        public BoosterStaticModel boosterStaticModel {
            get;
            private set;
        }

        public void SetPurchaseCallback(OnPurchase newPurchaseCallback) {
            _purchaseCallback = newPurchaseCallback;
        }

        /// <summary>
        /// Only stores the model; nothing is displayed until Show reads it.
        /// </summary>
        public void SetBoosterStaticModel(BoosterStaticModel newBoosterStaticModel) {
            boosterStaticModel = newBoosterStaticModel;
        }

        public void Show() {
            gameObject.SetActive(true);

            // The enum member's name, such as "BOLT_2", is used three ways: as the in-game entry
            // key, as the localisation key for the title, and as the prefix of the "_DESC"
            // description key.
            string inGameName = boosterStaticModel.id.ToString();
            _inGameStaticModel = _gameStaticModel.GetInGame(inGameName);

            title.text = Language.Get(inGameName, "BOOSTERS");
            icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(boosterStaticModel.icon, false, CleanType.ON_EXIT_SCENE);

            // The three BOLT boosters show a bonus and a duration. The other three listed ids show
            // one localised sentence with the duration inserted.
            switch (boosterStaticModel.id) {
                case BoosterStaticModel.eBoosterId.BOLT_2:
                case BoosterStaticModel.eBoosterId.BOLT_4:
                case BoosterStaticModel.eBoosterId.BOLT_50: {
                    // The "0.#" format drops a zero fraction, so a bonus of 2 reads "2" and 2.5
                    // reads "2.5".
                    earningsLabel.text = string.Format(Language.Get("BO_EARNINGS", "BOOSTERS"), boosterStaticModel.bonus.ToString("0.#"));
                    durationLabel.text = boosterStaticModel.duration.ToLongReadableTime().ToLower();

                    earningsLabel.gameObject.SetActive(true);
                    durationLabel.gameObject.SetActive(true);
                    descriptionLabel.gameObject.SetActive(false);
                    break;
                }

                case BoosterStaticModel.eBoosterId.ULTRA_CAT:
                case BoosterStaticModel.eBoosterId.MANY_BIRD:
                case BoosterStaticModel.eBoosterId.TIME_MACHINE: {
                    descriptionLabel.text = string.Format(Language.Get(inGameName + "_DESC", "BOOSTERS"), boosterStaticModel.duration.ToLongReadableTime().ToLower());

                    descriptionLabel.gameObject.SetActive(true);
                    earningsLabel.gameObject.SetActive(false);
                    durationLabel.gameObject.SetActive(false);
                    break;
                }
                // Any other id only logs an error. The three labels keep whatever text and
                // visibility they had before.
                default:
                    Debug.LogError("Description not defined for the booster with id = " + boosterStaticModel.id);
                    break;
            }

            purchaseButton.label.text = _inGameStaticModel.cost_amount.ToDotSeparated();
            // The disabled button shows the same price, so the displayed cost does not change when
            // the buttons swap.
            disabledPurchaseButton.label.text = purchaseButton.label.text;

            // Runs last so the choice of button uses the cost that was just looked up.
            RefreshButton();
        }

        public void RefreshButton() {
            int gemsAmount = _userController.GetResourceAmount("gems");
            // Having exactly the cost counts as affordable: 50 gems against a cost of 50 shows the
            // active button.
            if (gemsAmount >= _inGameStaticModel.cost_amount) {
                purchaseButton.gameObject.SetActive(true);
                disabledPurchaseButton.gameObject.SetActive(false);
            }
            else {
                purchaseButton.gameObject.SetActive(false);
                disabledPurchaseButton.gameObject.SetActive(true);
            }
        }

        public void Hide() {
            gameObject.SetActive(false);
            boosterStaticModel = null;
            _inGameStaticModel = null;
            _purchaseCallback = null;
        }

        public void OnButtonClick() {
            int gemsAmount = _userController.GetResourceAmount("gems");
            // The gem count is checked again because it can change after RefreshButton last ran.
            // When it is short, the click does nothing: no purchase and no effect.
            if (gemsAmount < _inGameStaticModel.cost_amount) {
                return;
            }

            _inGameSystem.Purchase(_inGameStaticModel, "BoosterShop", OnInGamePurchaseFinished);
            // The effect plays for every request that passes the gem check, whatever result comes
            // back.
            ShowUpgradeFx();
        }

        /// <summary>
        /// Result 2 shows an error popup and -1 is ignored. Result 1 is success. Any other value
        /// falls through the switch with no action.
        /// </summary>
        private void OnInGamePurchaseFinished(CallInGame call) {
            switch (call.result) {
                case 2: {
                    OnPurchaseError(Language.Get("ME_ERROR_INGAME_PURCHASE_DESC", "MESSAGES"));
                    break;
                }

                case -1: {
                    // Do nothing
                    break;
                }

                case 1: {
                    MainMenu mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
                    mainMenu.RefreshBoosterInventoryNotificationIcon();

                    FlyingResourceWidget flyingResourceWidget = WidgetPool.instance.getObject("FlyingBoosterWidget", true).GetComponent<FlyingResourceWidget>();
                    // The flying widget starts at the icon's world position.
                    flyingResourceWidget.Init(icon.transform.position);

                    // The callback can be null if it was never set or if Hide ran before the
                    // result arrived.
                    if (_purchaseCallback != null) {
                        _purchaseCallback();
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Takes a pooled particle, parents it to this widget at the purchase button's local
        /// position, and resets its scale and rotation so the effect is not affected by the
        /// transform it had when fetched.
        /// </summary>
        private void ShowUpgradeFx() {
            UIPooledParticle particle = WidgetPool.instance.getObject("FX_UpgradePremiumButton", true).GetComponent<UIPooledParticle>();

            Transform effectTransform = particle.transform;
            effectTransform.SetParent(transform);
            effectTransform.localPosition = purchaseButton.transform.localPosition;
            effectTransform.localScale = Vector3.one;
            effectTransform.rotation = Quaternion.identity;
            particle.effect.Play();
        }

        /// <summary>
        /// Fetches the shared label popup, sets a localised generic title and the given
        /// description, then shows it.
        /// </summary>
        private void OnPurchaseError(string description) {
            LabelPopup labelPopup = _menuProvider.GetMenuNow<LabelPopup>("LabelPopup");
            labelPopup.SetTitleText(Language.Get("UI_LABEL_POPUP_TITLE", "UI"));
            labelPopup.SetDescriptionText(description);
            labelPopup.Show();
        }
    }
}
