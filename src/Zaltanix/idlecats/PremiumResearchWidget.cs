/*
 * Shows one premium research: name, description, icon, level bar, bonus, and a button area driven
 * by eButtonState. The owner sets the model and the callback, then calls Show. Show loads the
 * shared frame colours once for all instances and calls Refresh, which resets the state to NONE
 * and runs RefreshFrame and RefreshButton. Researches bought with real money show a store price
 * from SetPrice, while the others compare the premium resource balance with the price. One click
 * is accepted, and later clicks are ignored until SetProcessed is called or the object is
 * disabled. Disabling also clears the model and the callback.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using TMPro;
using Zenject;

using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.inapp;

namespace zaltanix.idlecats {
    public class PremiumResearchWidget : MonoBehaviour, IEnhancedScrollerCellView {
        public delegate void OnResearchCellViewClick(PremiumResearchWidget cellView);
        public enum eButtonState { NONE, ENABLED, DISABLED, COMPLETED, OFFLINE };

        public Image frame;
        public Image icon;
        public TextMeshProUGUI nameLabel;
        public TextMeshProUGUI descriptionLabel;
        public Slider levelBar;
        public TextMeshProUGUI levelLabel;
        public TextMeshProUGUI bonusLabel;
        public BasicButton priceButton;
        public BasicButton upgradeButton;
        public BasicButton disabledUpgradeButton;
        public GameObject completedIconObject;
        public RectTransform levelBarFill;
        public TextMeshProUGUI requiresOnlineLabel;

        public const float HOLD_MIN_DURATION = 0.5f;
        public const float HOLD_TICK = 0.1f;

        [Inject]
        private GameController _gameController;
        [Inject] 
        private GameStaticModel _gameStaticModel;

        [Inject]
        private UserController _userController;

        [Inject]
        private ColorLibrary _colorLibrary;

        [Inject]
        private NativeInAppSystem _nativeInAppSystem;

        [Inject] private IAssetProvider _assetProvider;

        /// <summary>
        /// These fields are static, so the first Show of any instance reads the colours from the
        /// library and every instance reuses them.
        /// </summary>
        private static Color _frameGreyColor;
        private static Color _framePurpleColor;
        private static Color _frameYellowColor;
        private static Color _requiresOnlinePurpleFrameColor;
        private static Color _requiresOnlineGreyFrameColor;
        private static bool _isStaticInitialized;

        private OnResearchCellViewClick _clickCallback;
        private double _price;
        private Color _originalFrameColor;
        private bool _isInitialized;
        private eButtonState _buttonState;

        private InAppStaticModel _inappModel;
        private bool _isProcessing;

        #region IENHANCEDSCROLLERDELEGATE
        public string cellIdentifier{ get {return "RESEARCH";} set {} }

        public int cellIndex { get; set; }
        public int dataIndex { get; set; }
        public bool active {get; set;}
        public bool isInjected {get; set;}
        #endregion IENHANCEDSCROLLERDELEGATE

        public ResearchModel researchModel {
            get;
            private set;
        }

        public void SetResearchModel (ResearchModel newResearchModel) {
            researchModel = newResearchModel;

            // Only researches that name an in-app get a store model. SetPrice reads
            // _inappModel.sku, so an is_in_app research needs a non-empty in_app.
            if (string.IsNullOrEmpty(newResearchModel.staticModel.in_app)) {
                _inappModel = null;
            } else {
                _inappModel = _gameStaticModel.GetInApp(newResearchModel.staticModel.in_app);
            }
        }

        public void SetClickCallback (OnResearchCellViewClick clickCallback) {
            _clickCallback = clickCallback;
        }

        public void Show(){
            gameObject.SetActive(true);

            if(!_isStaticInitialized){
                _frameGreyColor = _colorLibrary.GetAssociatedColor("premiumResearchFrameGrey");
                _framePurpleColor = _colorLibrary.GetAssociatedColor("premiumResearchFramePurple");
                _frameYellowColor = _colorLibrary.GetAssociatedColor("premiumResearchFrameYellow");

                _requiresOnlinePurpleFrameColor = _colorLibrary.GetAssociatedColor("premiumResearchRequiresOnlineFramePurple");
                _requiresOnlineGreyFrameColor = _colorLibrary.GetAssociatedColor("premiumResearchRequiresOnlineFrameGrey");
                
                _isStaticInitialized = true;
            }

            if(!_isInitialized){
                _originalFrameColor = frame.color;
                _isInitialized = true;
            }

            nameLabel.text = Language.Get(researchModel.templateId, "RESEARCHES");
            descriptionLabel.text = string.Format(
                Language.Get(researchModel.templateId+"_DESC", "RESEARCHES"), 
                researchModel.GetDescriptionValue()
            );

            if(!string.IsNullOrEmpty(researchModel.staticModel.icon)){
                icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(researchModel.staticModel.icon, false, CleanType.ON_EXIT_SCENE);
            }

            Refresh();
        }

        public void Refresh(){
            levelLabel.text = researchModel.level.ToString();
            // This is the fraction of the max level, so level 3 of 10 gives 0.3.
            levelBar.value = (float)researchModel.level / (float)researchModel.staticModel.max_level;

            // The bonus text is empty at level zero or below.
            if(researchModel.level <= 0){
                bonusLabel.text = string.Empty;
            }else{
                bonusLabel.text = researchModel.GetBonus();
            } 

            _price = researchModel.GetPrice(0);

            // The label drops the fraction, so a price of 12.7 shows as 12.
            int priceInt = (int)_price;
            upgradeButton.label.text = priceInt.ToDotSeparated("N0");
            disabledUpgradeButton.label.text = upgradeButton.label.text;

            _buttonState = eButtonState.NONE;

            RefreshFrame();
            RefreshButton();
        }

        public void RefreshFrame() {
            // Frame and online-notice colours follow the level. A maxed research gets yellow and
            // hides the notice, exactly zero gets grey, and any other level, including below zero,
            // gets purple.
            if(researchModel.level >= researchModel.staticModel.max_level){
                frame.color = _frameYellowColor;
                requiresOnlineLabel.gameObject.SetActive(false);
            }else if(researchModel.level == 0){
                frame.color = _frameGreyColor;
                requiresOnlineLabel.color = _requiresOnlineGreyFrameColor;
            }else{
                frame.color = _framePurpleColor;
                requiresOnlineLabel.color = _requiresOnlinePurpleFrameColor;
            }
        }

        public void RefreshButton(){
            // COMPLETED persists until Refresh resets the state.
            if(_buttonState == eButtonState.COMPLETED){
                return;
            }

            if(researchModel.level >= researchModel.staticModel.max_level){
                _buttonState = eButtonState.COMPLETED;
                disabledUpgradeButton.gameObject.SetActive(false);
                upgradeButton.gameObject.SetActive(false);
                priceButton.gameObject.SetActive(false);
                completedIconObject.SetActive(true);
                return;
            }
            

            // The offline check runs only while the state is NONE, which is the first pass after
            // Refresh. A change in online status therefore takes effect at the next Refresh.
            // Offline hides all three buttons and shows the notice.
            if(_buttonState == eButtonState.NONE){
                completedIconObject.SetActive(false);

                if(_userController.View.Model.isOffline){
                    requiresOnlineLabel.gameObject.SetActive(true);
                    disabledUpgradeButton.gameObject.SetActive(false);
                    upgradeButton.gameObject.SetActive(false);
                    priceButton.gameObject.SetActive(false);
                    _buttonState = eButtonState.OFFLINE;
                    return;
                }else{
                    requiresOnlineLabel.gameObject.SetActive(false);
                }
            }

            // Real-money researches show only the price button and leave the state at NONE, so the
            // next call repeats the offline check.
            if(researchModel.staticModel.is_in_app){
                SetPrice();
                
                priceButton.gameObject.SetActive(true);
                disabledUpgradeButton.gameObject.SetActive(false);
                upgradeButton.gameObject.SetActive(false);
                return;
            }

            string premiumResourceId = _gameStaticModel.GetPremiumResourceId();
            // Compares the player's premium currency with the price before the label's truncation. Below the
            // price, only the inactive button shows.
            if(_userController.GetResourceAmount(premiumResourceId) < _price){
                _buttonState = eButtonState.DISABLED;
                disabledUpgradeButton.gameObject.SetActive(true);
                upgradeButton.gameObject.SetActive(false);
                priceButton.gameObject.SetActive(false);
            }else{
                _buttonState = eButtonState.ENABLED;
                disabledUpgradeButton.gameObject.SetActive(false);
                upgradeButton.gameObject.SetActive(true);
                priceButton.gameObject.SetActive(false);
            }
        }

        public void Hide(){
            gameObject.SetActive(false);
        }

        public void RefreshCellView(){
            
        }

        /// <summary>
        /// Resetting here means a reused widget accepts its next click and keeps no stale model or
        /// callback.
        /// </summary>
        void OnDisable () {
            _isProcessing = false;
            _clickCallback = null;
            researchModel = null;
        }

        public void OnButtonClick() {
            // Further clicks stay blocked until SetProcessed or OnDisable clears the flag.
            if(_isProcessing){
                return;
            }
            _isProcessing = true;
            Upgrade();
        }

        private void Upgrade () {
            // At max level the method logs an error and skips the callback.
            if(researchModel.level >= researchModel.staticModel.max_level){
                Debug.LogError("CAN'T UPGRADE RESEARCH MAX LEVEL");
                return;
            }
            
            if(_clickCallback != null){
                _clickCallback(this);
            }
        }

        public void SetProcessed () {
            _isProcessing = false;
        }

        public void ShowUpgradeFx() {
            UIPooledParticle fx = WidgetPool.instance.getObject("FX_UpgradePremiumButton", true).GetComponent<UIPooledParticle>();
            Transform fxTransform = fx.transform;
            fxTransform.SetParent(transform);
            fxTransform.localPosition = upgradeButton.transform.localPosition;
            fxTransform.localScale = Vector3.one;
            fxTransform.rotation = Quaternion.identity;
            fx.effect.Play();

            //POPPING CIRCLES
            Vector3[] corners = new Vector3[4];
            // GetLocalCorners fills the corners clockwise from bottom-left, so index 3 is
            // bottom-right. Its x places the bar effect at the fill's right edge, and y 0 puts it
            // at the fill's pivot height.
            levelBarFill.GetLocalCorners(corners);
            Vector3 rightSide = corners[3];

            UIPooledParticle barFx = WidgetPool.instance.getObject("FX_EffectPremiumBar", true).GetComponent<UIPooledParticle>();
            barFx.SetParentTransform(levelBarFill);
            Transform barFxTransform = barFx.transform;

            Vector3 barFxPosition = new Vector3(rightSide.x, 0, 0);
            barFxTransform.localPosition = barFxPosition;

            barFx.effect.Play();

            // A third, completion effect plays only when the model is already at max level.
            if(researchModel.level >= researchModel.staticModel.max_level){
                UIPooledParticle completeFx = WidgetPool.instance.getObject("FX_CompletePremiumResearch", true).GetComponent<UIPooledParticle>();
                completeFx.SetParentTransform(transform);
                completeFx.effect.Play();
            }
        }

        private void SetPrice () {
            string priceText;
            // The store's price is used when native in-apps are loaded and contain the sku. A zero
            // price shows the localized free text, a missing currency symbol shows the store's
            // price string, and otherwise the symbol, a space and the numeric value are shown.
            if (_nativeInAppSystem.areNativeInAppsLoaded && 
                _nativeInAppSystem.nativeInApps.ContainsKey(_inappModel.sku)) {

                NativeInApp model = _nativeInAppSystem.nativeInApps[_inappModel.sku];
                if (model.priceValue == 0) {
                    priceText = Language.Get("UI_SHOP_FREE", "UI");
                } else if (string.IsNullOrEmpty(model.currencySymbol)) {
                    priceText = model.price;
                } else {
                    priceText = model.currencySymbol + " " + model.priceValue.ToString();
                }
                
            } else {
                // Without a store entry, the price falls back to the model's pseudoprice after a
                // dollar sign.
                priceText = "$ " + _inappModel.pseudoprice.ToDotSeparated("N0");
            }

            priceButton.label.text = priceText;
        }
    }
}
