/*
 * Displays one manager research as a scroller cell: name, description, discounted price and one of
 * several button layouts. The owner sets the farm, research and tier models and the click
 * callback, then calls Show. Show captures the icon's original material once, fills the texts and
 * calls Refresh. Refresh computes the price, then runs RefreshTierState and RefreshButton, which
 * share _buttonState. Disabling the object clears the models and the callback, so after Hide they
 * must be set again before the next Show. A click re-checks the level and the money before passing
 * the cell to the callback.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;

namespace zaltanix.idlecats{
    
    public class ManagerResearchCellView : MonoBehaviour, IEnhancedScrollerCellView {

        public Image icon;
        public TextMeshProUGUI nameLabel;
        public TextMeshProUGUI descriptionLabel;
        public BasicButton upgradeButton;
        public BasicButton disabledUpgradeButton;
        public GameObject hiredWidget;

        public CanvasGroup canvasGroup;

        [Inject]
        private GameController _gameController;

        /// <summary>
        /// The delegate and the eButtonState values come from ResearchCellView.
        /// </summary>
        private ResearchCellView.OnResearchCellViewClick _clickCallback;
        private double _price;
        private ResearchCellView.eButtonState _buttonState;
        private Material _originalUiMaterial;
        private bool _isInitialized;

        /// <summary>
        /// The identifier is fixed, and assignments to it are ignored.
        /// </summary>
        public string cellIdentifier { get { return "MANAGER";} set {} }
        public int cellIndex { get; set; }
        public int dataIndex { get; set; }
        public bool active {get; set;}
	    public bool isInjected {get; set;}
        public ResearchModel researchModel { get; private set;}
        public FarmModel farmModel { get; private set;}
        public ResearchTierStaticModel researchTierStaticModel { get; private set;}

        public void SetFarmModel(FarmModel newFarmModel){
            farmModel = newFarmModel;
        }
        
        public void SetResearchModel (ResearchModel newResearchModel) {
            researchModel = newResearchModel;
        }

        public void SetResearchTierStaticModel (ResearchTierStaticModel newResearchTierStaticModel) {
            researchTierStaticModel = newResearchTierStaticModel;
        }

        public void SetClickCallback (ResearchCellView.OnResearchCellViewClick clickCallback) {
            _clickCallback = clickCallback;
        }

        public void Show(){
            gameObject.SetActive(true);

            // The original material is taken once, before RefreshTierState can swap in the
            // greyscale one, so an unlocked tier can restore it later.
            if(!_isInitialized){
                _originalUiMaterial = icon.material;
                _isInitialized = true;
            }
            
            nameLabel.text = Language.Get(researchModel.templateId, "RESEARCHES");
            descriptionLabel.text = string.Format(
                Language.Get(researchModel.templateId+"_DESC", "RESEARCHES"), 
                researchModel.GetDescriptionValue()
            );

            Refresh();
        }

        public void Refresh() {
            // A tier of -1 prices the research at index 0 instead of at the farm's type_index.
            if(researchModel.tier == -1){
                _price = researchModel.GetPrice(0);
            }else{
                _price = researchModel.GetPrice(farmModel.staticModel.type_index);
            }
            // The farm's cost multiplier works as a discount. A price of 1000 with multiplier 0.2
            // gives 800, and a multiplier of 1 gives 0.
            _price -= _price * farmModel.researchCostMultiplier;

            string shortPriceSuffix;
            // Both buttons show the same short-unit text. RefreshButton and OnButtonClick compare
            // the money against the unrounded _price.
            upgradeButton.label.text = _price.ToShortUnit(out shortPriceSuffix) + shortPriceSuffix;
            disabledUpgradeButton.label.text = upgradeButton.label.text;
            // The state is reset to NONE so that the sticky COMPLETED and TIER_LOCKED states are
            // re-evaluated by the two calls below.
            _buttonState = ResearchCellView.eButtonState.NONE;

            RefreshTierState();
            RefreshButton();
        }

        public void RefreshTierState() {
            // With required_researches 10, a researchLevelsCount of 9 locks the cell and 10
            // unlocks it.
            if(farmModel.researchLevelsCount >= researchTierStaticModel.required_researches){
                icon.material = _originalUiMaterial;
                disabledUpgradeButton.icon.material = _originalUiMaterial;
                canvasGroup.alpha = 1f;

                // The unlocked branch leaves button visibility to RefreshButton, which sees NONE
                // and chooses the layout.
                _buttonState = ResearchCellView.eButtonState.NONE;
            }else{
                // A locked cell turns greyscale and half transparent and shows only the disabled
                // button. TIER_LOCKED then makes RefreshButton return early until the next
                // Refresh.
                Material greyMaterial = _gameController.greyscaleUiMaterial;
                icon.material = greyMaterial;
                disabledUpgradeButton.icon.material = greyMaterial;
                canvasGroup.alpha = 0.5f;
                
                hiredWidget.SetActive(false);
                
                disabledUpgradeButton.gameObject.SetActive(true);
                upgradeButton.gameObject.SetActive(false);

                _buttonState = ResearchCellView.eButtonState.TIER_LOCKED;
            }
        }

        public void RefreshButton(){
            // COMPLETED and TIER_LOCKED persist until Refresh resets the state, so repeated calls
            // leave those layouts untouched.
            if(_buttonState == ResearchCellView.eButtonState.COMPLETED){
                return;
            }
            if(_buttonState == ResearchCellView.eButtonState.TIER_LOCKED){
                return;
            }

            // A maxed research hides both buttons and shows hiredWidget instead.
            if(researchModel.level >= researchModel.staticModel.max_level){
                _buttonState = ResearchCellView.eButtonState.COMPLETED;
                disabledUpgradeButton.gameObject.SetActive(false);
                upgradeButton.gameObject.SetActive(false);
                hiredWidget.SetActive(true);
                return;
            }

            // hiredWidget is hidden only on the first pass after Refresh. Later calls start from
            // ENABLED or DISABLED.
            if(_buttonState == ResearchCellView.eButtonState.NONE){
                hiredWidget.SetActive(false);
            }

            GameModel model = _gameController.model;
            // Objects are toggled only when the state changes, so repeated calls with unchanged
            // affordability do nothing. With _price 800, money of 799 gives DISABLED and money of
            // 800 gives ENABLED.
            if(model.currentMoney < _price){
                if(_buttonState != ResearchCellView.eButtonState.DISABLED){
                    _buttonState = ResearchCellView.eButtonState.DISABLED;
                    disabledUpgradeButton.gameObject.SetActive(true);
                    upgradeButton.gameObject.SetActive(false);
                }
            }else{
                if(_buttonState != ResearchCellView.eButtonState.ENABLED){
                    _buttonState = ResearchCellView.eButtonState.ENABLED;
                    disabledUpgradeButton.gameObject.SetActive(false);
                    upgradeButton.gameObject.SetActive(true);
                }
            }
        }

        public void Hide(){
            gameObject.SetActive(false);
        }

        public void RefreshCellView(){

        }

        /// <summary>
        /// This runs whenever the cell is deactivated, including through Hide. Show, Refresh and
        /// OnButtonClick dereference these references, so they must be set again first.
        /// </summary>
        void OnDisable () {
            _clickCallback = null;
            researchModel = null;
            farmModel = null;
            researchTierStaticModel = null;
        }

        public void OnButtonClick(){
            GameModel model = _gameController.model;
            //disabled button wouldn't call onclick unless player or game cheats
            if(researchModel.level >= researchModel.staticModel.max_level){
                Debug.LogError("CAN'T UPGRADE RESEARCH MAX LEVEL");
                return;
            }
            if(model.currentMoney < _price){
                Debug.LogError("CAN'T UPGRADE RESEARCH _price: " + _price + ", currentMoney: " + model.currentMoney);
                return;
            }

            if(_clickCallback != null){
                _clickCallback(this);
            }
        }

        public void ShowUpgradeFx() {
            // Takes a pooled upgrade effect and parents it to this cell at the upgrade button's
            // local position, with unit scale and no rotation, then plays it.
            UIPooledParticle fx = WidgetPool.instance.getObject("FX_UpgradeButton", true).GetComponent<UIPooledParticle>();
            Transform fxTransform = fx.transform;
            fxTransform.SetParent(transform);
            fxTransform.localPosition = upgradeButton.transform.localPosition;
            fxTransform.localScale = Vector3.one;
            fxTransform.rotation = Quaternion.identity;
            fx.effect.Play();
        }
    }
}
