/*
 * Shows one research in the list and keeps its upgrade button current. The scroller calls
 * SetFarmModel, SetResearchModel and SetClickCallback, then Show, which sets the name and runs
 * Refresh. Refresh resets the button state, then recomputes the price, the tier lock and the
 * buttons, in that order. Update then re-runs RefreshButton every frame, so the button follows the
 * player's money. OnDisable clears the models and the callback, so a pooled cell holds nothing of
 * its last research until it is set up again.
 */
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats
{
    /// <summary>
    /// Scroller cell of one of a farm's researches: its level, the levels a click buys in the
    /// research popup's mode (ResearchPopup.researchMode: 0 one level, 1 ten, 2 as many as the
    /// money buys) and their price; locked and greyed while the farm lacks research levels for the
    /// research's tier. Setters must run before Show.
    /// </summary>
    public class ResearchCellView : MonoBehaviour, IEnhancedScrollerCellView
    {
        /// <summary>
        /// The handler receives the cell itself, so it can read researchModel, farmModel and
        /// levelsEarned from it.
        /// </summary>
        public delegate void OnResearchCellViewClick(IEnhancedScrollerCellView cellView);

        /// <summary>
        /// NONE means the buttons have not been set since the last Refresh, so the next
        /// RefreshButton always sets them.
        /// </summary>
        public enum eButtonState
        {
            NONE,
            ENABLED,
            DISABLED,
            COMPLETED,
            TIER_LOCKED,
        }

        public Image icon;
        public TextMeshProUGUI nameLabel;
        public TextMeshProUGUI descriptionLabel;
        public TextMeshProUGUI levelLabel;
        public Slider levelBar;
        public BasicButton upgradeButton;
        public BasicButton disabledUpgradeButton;
        public GameObject completedIconObject;
        public CanvasGroup canvasGroup;

        /// <summary>
        /// These are filled only when the scroller injects the cell, which must happen before Show.
        /// </summary>
        [Inject] private GameController _gameController;
        [Inject] private FarmSystem _farmSystem;

        private OnResearchCellViewClick _clickCallback;
        /// <summary>
        /// The price of levelsEarned levels (at least one) from the last RefreshPrice;
        /// RefreshButton compares it with the money every frame.
        /// </summary>
        private double _price;
        private eButtonState _buttonState;

        /// <summary>
        /// The scroller pools cells by this fixed identifier, and assignments to it are ignored.
        /// </summary>
        public string cellIdentifier { get { return "RESEARCH"; } set { } }
        public int cellIndex { get; set; }
        public int dataIndex { get; set; }
        public bool active { get; set; }
        /// <summary>
        /// Set by the scroller, so that a pooled cell is injected only once.
        /// </summary>
        public bool isInjected { get; set; }

        public ResearchModel researchModel { get; private set; }
        public FarmModel farmModel { get; private set; }

        /// <summary>The levels a click buys.</summary>
        public int levelsEarned { get; private set; }

        public void SetFarmModel(FarmModel newFarmModel)
        {
            farmModel = newFarmModel;
        }

        public void SetResearchModel(ResearchModel newResearchModel)
        {
            researchModel = newResearchModel;
        }

        public void SetClickCallback(OnResearchCellViewClick clickCallback)
        {
            _clickCallback = clickCallback;
        }

        public void Show()
        {
            gameObject.SetActive(true);
            nameLabel.text = Language.Get(researchModel.templateId, "RESEARCHES");
            Refresh();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void RefreshCellView()
        {
        }

        public void Refresh()
        {
            descriptionLabel.text = string.Format(Language.Get(researchModel.templateId + "_DESC", "RESEARCHES"), researchModel.GetDescriptionValue());
            levelLabel.text = researchModel.level + "/" + researchModel.staticModel.max_level;
            // Level 3 of 10 fills the bar to 0.3; a max_level of 0 shows a full bar instead of
            // dividing by zero.
            levelBar.value = researchModel.staticModel.max_level > 0 ? (float)researchModel.level / researchModel.staticModel.max_level : 1f;
            // A pooled cell may keep COMPLETED or TIER_LOCKED from its last research, and
            // RefreshButton would keep either one; NONE makes it decide again.
            _buttonState = eButtonState.NONE;
            RefreshPrice();
            // Price comes before the button, because RefreshButton compares the money with _price.
            // Tier comes before it too, because TIER_LOCKED makes RefreshButton return early.
            RefreshTierState();
            RefreshButton();
        }

        /// <summary>The levels of the research mode, up to the top level; in the max mode, as many as the money buys (at least one).</summary>
        public void RefreshPrice()
        {
            // At the top level this is 0.
            int left = researchModel.staticModel.max_level - researchModel.level;
            int levels;
            switch (ResearchPopup.researchMode)
            {
                case 1:
                    levels = Mathf.Min(10, left);
                    break;
                case 2:
                    levels = 1;
                    // Adds a level while one more is still left and the larger total is
                    // affordable. For example, with 5 levels left and money for 3, levels ends at
                    // 3. levels stays at 1 even when nothing is affordable or no levels are left.
                    while (levels < left && _farmSystem.GetResearchPrice(farmModel, researchModel, levels + 1) <= _gameController.model.currentMoney)
                    {
                        levels++;
                    }
                    break;
                default:
                    // At the top level this gives 0, so the label reads +0.
                    levels = Mathf.Min(1, left);
                    break;
            }
            // Keeps the count at zero or more if the level is above max_level.
            levelsEarned = Mathf.Max(levels, 0);
            // Prices at least one level, so a +0 label still shows the price of a single level.
            _price = _farmSystem.GetResearchPrice(farmModel, researchModel, Mathf.Max(levelsEarned, 1));
            string unit;
            upgradeButton.label.text = "+" + levelsEarned + " " + _price.ToShortUnit(out unit) + unit;
            // Both buttons carry the same text, so swapping which one is visible doesn't change
            // the label.
            disabledUpgradeButton.label.text = upgradeButton.label.text;
        }

        public void RefreshTierState()
        {
            bool locked = _farmSystem.IsTierLocked(farmModel, researchModel);
            canvasGroup.alpha = locked ? 0.5f : 1f;
            // A null material puts back the Image's default material.
            icon.material = locked ? _gameController.greyscaleUiMaterial : null;
            if (locked)
            {
                _buttonState = eButtonState.TIER_LOCKED;
                completedIconObject.SetActive(false);
                disabledUpgradeButton.gameObject.SetActive(true);
                upgradeButton.gameObject.SetActive(false);
            }
            else if (_buttonState == eButtonState.TIER_LOCKED)
            {
                _buttonState = eButtonState.NONE;
            }
        }

        /// <summary>COMPLETED and TIER_LOCKED stay until Refresh; the buttons change only with the state.</summary>
        public void RefreshButton()
        {
            if (_buttonState == eButtonState.COMPLETED || _buttonState == eButtonState.TIER_LOCKED)
            {
                return;
            }
            if (researchModel.level >= researchModel.staticModel.max_level)
            {
                _buttonState = eButtonState.COMPLETED;
                disabledUpgradeButton.gameObject.SetActive(false);
                upgradeButton.gameObject.SetActive(false);
                completedIconObject.SetActive(true);
                return;
            }
            completedIconObject.SetActive(false);
            // The GameObjects are toggled only when the state changes, because Update runs this
            // every frame.
            eButtonState state = _gameController.model.currentMoney < _price ? eButtonState.DISABLED : eButtonState.ENABLED;
            if (state != _buttonState)
            {
                _buttonState = state;
                disabledUpgradeButton.gameObject.SetActive(state == eButtonState.DISABLED);
                upgradeButton.gameObject.SetActive(state == eButtonState.ENABLED);
            }
        }

        private void Update()
        {
            // The models are null before the setters run and after OnDisable.
            if (researchModel != null && farmModel != null)
            {
                RefreshButton();
            }
        }

        private void OnDisable()
        {
            // Pooled cells are disabled when they scroll out, so a recycled cell can't fire the
            // old callback or show an old research.
            _clickCallback = null;
            researchModel = null;
            farmModel = null;
        }

        public void OnButtonClick()
        {
            // This ignores clicks while the button is disabled, completed or tier-locked, and when
            // the click would buy no levels.
            if (_buttonState != eButtonState.ENABLED || levelsEarned <= 0)
            {
                return;
            }
            _clickCallback?.Invoke(this);
        }

        public void ShowUpgradeFx()
        {
            // The effect is pulled from WidgetPool by name and reparented to this cell.
            UIPooledParticle fx = WidgetPool.instance.getObject("FX_UpgradeButton", true).GetComponent<UIPooledParticle>();
            Transform fxTransform = fx.transform;
            fxTransform.SetParent(transform);
            // The button's localPosition is read in its own parent's space.
            fxTransform.localPosition = upgradeButton.transform.localPosition;
            fxTransform.localScale = Vector3.one;
            fxTransform.rotation = Quaternion.identity;
            fx.effect.Play();
        }
    }
}
