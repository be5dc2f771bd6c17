/*
 * Shows a farm's fruit tiers one page at a time and lets the player discover an unknown tier, or
 * evolve the farm to a known one, for in-game money. Opening the popup or clicking a tab runs
 * Refresh, which picks the starting page; RefreshFruit then draws that page and caches its prices
 * and state in fields. The arrow buttons move the page and redraw it, and Update redraws when
 * money crosses a price. SetFarmModel must run before the popup opens, because every draw reads
 * _farmModel, and OnOutAnimationStart clears it again.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using DG.Tweening;
using TMPro;
using zaltanix.corebase.user;
using zaltanix.ui;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Airport;

namespace zaltanix.idlecats
{
    public class EvolutionPopup : IdleCatsBasicPopup
    {
        /// <summary>
        /// A value label and its icon, shown or hidden together; the struct is passed by value, but
        /// its fields reference scene components, so changes made through a copy reach the shown
        /// objects.
        /// </summary>
        [System.Serializable]
        public struct ValueDisplay
        {
            public TextMeshProUGUI ValueLabel;
            public Image Icon;
        }

        public Image topFrame;
        public Image fruitIcon;
        public Image fruitIconBackground;
        public TextMeshProUGUI fruitNameLabel;
        /// <summary>
        /// ShowFruitValueChange fills previousFruitValue with the farm's current level tier and
        /// currentFruitValue with the selected page's tier, with fruitValueArrow between them.
        /// </summary>
        public ValueDisplay previousFruitValue;
        public ValueDisplay currentFruitValue;
        public Image fruitValueArrow;
        public TextMeshProUGUI fruitDescriptionLabel;

        /// <summary>
        /// Needs at least as many entries as fruit_values, because Refresh and RefreshFruit index
        /// it up to that count.
        /// </summary>
        public Image[] pageIcons;
        public HorizontalLayoutGroup paginationLayout;

        public TextMeshProUGUI bottomTitle;
        public BasicButton evolveButton;
        public TextMeshProUGUI evolveButtonTitle;
        public BasicButton disabledEvolveButton;
        public TextMeshProUGUI disabledEvolveButtonTitle;

        public ParticleSystem discoverFx;

        [Inject] private GameController _gameController;
        [Inject] private ColorLibrary _colorLibrary;
        [Inject] private FarmSystem _farmSystem;
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private MapSystem _mapSystem;
        [Inject] private SaveSystem _saveSystem;
        [Inject] private MusicSystem _musicSystem;
        [Inject(Id = "localplayer")] private UserModel _userModel;
        [Inject] private MenuProvider _menuProvider;

        /// <summary>
        /// Shared by every instance and filled once from the color library on the first open,
        /// guarded by _isStaticInitialized.
        /// </summary>
        static Color _evolutionPageSelectedColor;
        static Color _evolutionPageDeselectedColor;
        static Color _evolutionValueDefaultColor;
        static Color _evolutionValueDiscoverColor;
        static bool _isStaticInitialized;

        FarmModel _farmModel;

        /// <summary>
        /// The selected page; it indexes fruit_values, discover_prices and evolve_prices, so the
        /// price arrays must be at least as long as fruit_values.
        /// </summary>
        int _currentFruitIndex;
        /// <summary>
        /// Cached by RefreshFruit for the selected page, so Update and OnEvolveButtonClick can
        /// compare money without reading the model again.
        /// </summary>
        double _discoverPrice;
        double _evolvePrice;
        bool _isDiscovered;
        /// <summary>
        /// Set by RefreshFruit when it shows the enabled or disabled button; for discovered tiers
        /// Update reads it to redraw once money reaches the evolve price.
        /// </summary>
        bool _isButtonEnabled;

        public void SetFarmModel(FarmModel newFarmModel)
        {
            _farmModel = newFarmModel;
        }

        public void OnInAnimationStart()
        {
            if (!_isStaticInitialized)
            {
                _evolutionPageSelectedColor = _colorLibrary.GetAssociatedColor("evolutionPageSelected");
                _evolutionPageDeselectedColor = _colorLibrary.GetAssociatedColor("evolutionPageDeselected");
                _evolutionValueDefaultColor = _colorLibrary.GetAssociatedColor("evolutionValueDefault");
                _evolutionValueDiscoverColor = _colorLibrary.GetAssociatedColor("evolutionValueDiscover");
                _isStaticInitialized = true;
            }

            // The colors must be loaded first, because RefreshFruit paints the value labels and
            // page icons with them.
            Refresh();
        }

        void Refresh()
        {
            int fruitsCount = _farmModel.staticModel.fruit_values.Length;
            for (int i = 0; i < fruitsCount; i++)
            {
                var pageIcon = pageIcons[i];
                pageIcon.gameObject.SetActive(true);
            }
            for (int i = fruitsCount; i < pageIcons.Length; i++)
            {
                var pageIcon = pageIcons[i];
                pageIcon.gameObject.SetActive(false);
            }

            // During the tutorial the popup always opens on the second tier, index 1.
            if (_userModel.isTutorialRunning)
            {
                _currentFruitIndex = 1;
            }
            else
            {
                // Otherwise the page starts on the tier after the current level, capped at the
                // last tier.
                _currentFruitIndex = Mathf.Min(_farmModel.dynamicModel.level + 1, fruitsCount - 1);

                int fruitLevelDiscovered = _farmModel.fruitLevelDiscovered;
                double money = _gameController.model.currentMoney;

                // The loop scans down from the last tier and jumps to the highest tier the money
                // already pays for: the discover price if that tier is undiscovered, or the evolve
                // price if it is discovered. Example: five tiers, level 1, fruitLevelDiscovered 2,
                // money 1000, so the start page is 2. At i = 4 the tier is undiscovered and 5000
                // is too much. At i = 3 the tier is undiscovered and 800 fits, so the page becomes
                // 3. If nothing fits, the page stays at 2.
                for (int i = _farmModel.staticModel.fruit_values.Length - 1; i > _currentFruitIndex; i--)
                {
                    double evolvePrice = _farmModel.staticModel.evolve_prices[i];
                    double discoverPrice = _farmModel.staticModel.discover_prices[i];

                    if (fruitLevelDiscovered < i && money >= discoverPrice)
                    {
                        _currentFruitIndex = i;
                        break;
                    }
                    else if (fruitLevelDiscovered >= i && money >= evolvePrice)
                    {
                        _currentFruitIndex = i;
                        break;
                    }
                }
            }

            RefreshFruit();
        }

        /// <summary>
        /// Redraws while the money pays for an undiscovered tier, or for a discovered one whose
        /// button is not enabled, so the button switches to its enabled look as soon as money
        /// reaches the price.
        /// </summary>
        void Update()
        {
            if (_farmModel == null)
            {
                return;
            }

            double money = _gameController.model.currentMoney;
            if ((!_isDiscovered && money >= _discoverPrice) ||
                (_isDiscovered && !_isButtonEnabled && money >= _evolvePrice))
            {
                RefreshFruit();
            }
        }

        void RefreshFruit()
        {
            // Pages below evolutionStep are past tiers, the page equal to it is the current tier,
            // and pages above it can be evolved to.
            int evolutionStep = _farmModel.dynamicModel.level;
            double money = _gameController.model.currentMoney;
            _discoverPrice = _farmModel.staticModel.discover_prices[_currentFruitIndex];
            _evolvePrice = _farmModel.staticModel.evolve_prices[_currentFruitIndex];

            // A tier counts as discovered when its index is at or below fruitLevelDiscovered, so
            // every lower tier counts as discovered too.
            if (_currentFruitIndex <= _farmModel.fruitLevelDiscovered)
            {
                _isDiscovered = true;
            }
            else
            {
                _isDiscovered = false;
            }

            int typeIndex = _farmModel.staticModel.type_index;
            string farmTypeName = Language.Get("FARM_TYPE_" + typeIndex, "FARMS");

            if (_isDiscovered)
            {
                // The sprite name is the farm's icon plus "_evolution_" and the tier index; index
                // 3 gives icon + "_evolution_3".
                string icon = _farmModel.staticModel.icon + "_evolution_" + _currentFruitIndex;
                fruitIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>(icon, false, CleanType.ON_EXIT_SCENE);
                fruitIconBackground.gameObject.SetActive(true);

                string fruitKey = "FRUIT_" + typeIndex + "_" + _currentFruitIndex;
                fruitNameLabel.text = Language.Get(fruitKey, "FRUITS");
                fruitDescriptionLabel.text = Language.Get(fruitKey + "_DESC", "FRUITS");

                // This draws the current level's value, then an arrow, then the selected tier's
                // value; the past and current branches below hide the first value and the arrow
                // again. Example: level 1 on page 3 shows fruit_values[1] → fruit_values[3].
                ShowFruitValueChange(_farmModel, evolutionStep, _currentFruitIndex, previousFruitValue, currentFruitValue, fruitValueArrow, _evolutionValueDefaultColor);

                var suffix = string.Empty;
                // ToShortUnit returns the shortened number and its unit suffix separately; the
                // suffix is added after a space only when it is not empty.
                string evolveValueString = _evolvePrice.ToShortUnit(out suffix);
                if (!string.IsNullOrEmpty(suffix))
                {
                    evolveValueString = evolveValueString + " " + suffix;
                }

                if (_currentFruitIndex < evolutionStep)
                {
                    disabledEvolveButton.gameObject.SetActive(false);
                    evolveButton.gameObject.SetActive(false);
                    bottomTitle.text = Language.Get("UI_EVOLUTION_POPUP_PREVIOUS_FRUIT_BOTTOM_TITLE", "UI");
                    HideFruitValue(previousFruitValue);
                    fruitValueArrow.gameObject.SetActive(false);
                }
                else if (_currentFruitIndex == evolutionStep)
                {
                    disabledEvolveButton.gameObject.SetActive(false);
                    evolveButton.gameObject.SetActive(false);
                    bottomTitle.text = Language.Get("UI_EVOLUTION_POPUP_CURRENT_FRUIT_BOTTOM_TITLE", "UI");
                    HideFruitValue(previousFruitValue);
                    fruitValueArrow.gameObject.SetActive(false);
                }
                else
                {
                    // Both buttons get the same title, and only one of them is made active. Which
                    // one depends on whether money covers the evolve price, and the active one's
                    // label shows that price.
                    evolveButtonTitle.text = Language.Get("UI_EVOLUTION_POPUP_EVOLVE_BUTTON", "UI");
                    disabledEvolveButtonTitle.text = evolveButtonTitle.text;

                    bottomTitle.text = Language.Get("UI_EVOLUTION_POPUP_NEXT_FRUIT_BOTTOM_TITLE", "UI");
                    if (money >= _evolvePrice)
                    {
                        evolveButton.label.text = evolveValueString;
                        disabledEvolveButton.gameObject.SetActive(false);
                        evolveButton.gameObject.SetActive(true);
                        _isButtonEnabled = true;
                    }
                    else
                    {
                        disabledEvolveButton.label.text = evolveValueString;
                        disabledEvolveButton.gameObject.SetActive(true);
                        evolveButton.gameObject.SetActive(false);
                        _isButtonEnabled = false;
                    }
                }
            }
            else
            {
                // An undiscovered tier shows a placeholder sprite, a "????" value and the discover
                // price in place of the fruit's name, value and description.
                fruitIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_evolution_undiscovered", false, CleanType.ON_EXIT_SCENE);
                fruitIconBackground.gameObject.SetActive(false);
                fruitNameLabel.text = Language.Get("UI_EVOLUTION_POPUP_NOT_DISCOVERED_FRUIT_NAME", "UI");
                ShowUnknownFruitValue(currentFruitValue, _evolutionValueDiscoverColor);
                HideFruitValue(previousFruitValue);
                fruitValueArrow.gameObject.SetActive(false);
                fruitDescriptionLabel.text = Language.Get("UI_EVOLUTION_POPUP_NOT_DISCOVERED_FRUIT_DESCRIPTION", "UI");

                evolveButtonTitle.text = Language.Get("UI_EVOLUTION_POPUP_DISCOVER_BUTTON", "UI");
                disabledEvolveButtonTitle.text = evolveButtonTitle.text;

                bottomTitle.text = Language.Get("UI_EVOLUTION_POPUP_DISCOVER_BOTTOM_TITLE", "UI");

                var suffix = string.Empty;
                var discoverValueString = _discoverPrice.ToShortUnit(out suffix);
                if (!string.IsNullOrEmpty(suffix))
                {
                    discoverValueString = discoverValueString + " " + suffix;
                }

                disabledEvolveButton.label.text = discoverValueString;
                disabledEvolveButton.gameObject.SetActive(true);
                evolveButton.gameObject.SetActive(false);

                // The enabled button appears only when money covers the discover price; otherwise
                // the disabled button keeps the price label.
                if (money >= _discoverPrice)
                {
                    evolveButton.label.text = discoverValueString;
                    disabledEvolveButton.gameObject.SetActive(false);
                    evolveButton.gameObject.SetActive(true);
                    _isButtonEnabled = true;
                }
                else
                {
                    disabledEvolveButton.label.text = discoverValueString;
                    disabledEvolveButton.gameObject.SetActive(true);
                    evolveButton.gameObject.SetActive(false);
                    _isButtonEnabled = false;
                }

                _isButtonEnabled = false;
            }

            var fruitsCount = _farmModel.staticModel.fruit_values.Length;
            for (int i = 0; i < fruitsCount; i++)
            {
                var pageIcon = pageIcons[i];
                if (i == _currentFruitIndex)
                {
                    pageIcon.color = _evolutionPageSelectedColor;
                }
                else
                {
                    pageIcon.color = _evolutionPageDeselectedColor;
                }
            }
        }

        static void ShowFruitValue(FarmModel farm, int fruitIndex, ValueDisplay display, Color color)
        {
            // An index outside fruit_values hides the label and icon instead of reading the array.
            bool fruitExists = fruitIndex >= 0 && fruitIndex < farm.staticModel.fruit_values.Length;
            if (fruitExists)
            {
                display.Icon.gameObject.SetActive(true);
                display.ValueLabel.gameObject.SetActive(true);

                float value = farm.staticModel.fruit_values[fruitIndex];
                string suffix;
                // The float value is shortened with no decimals, and its unit suffix is added
                // after a space.
                string valueString = value.ToShortNoDecimalsInUnit(out suffix);
                if (!string.IsNullOrEmpty(suffix))
                {
                    valueString = valueString + " " + suffix;
                }

                display.ValueLabel.text = valueString;
                display.ValueLabel.color = color;
            }
            else
            {
                display.ValueLabel.gameObject.SetActive(false);
                display.Icon.gameObject.SetActive(false);
            }
        }

        static void HideFruitValue(ValueDisplay display)
        {
            display.ValueLabel.gameObject.SetActive(false);
            display.Icon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows whichever of the two tier values exist, and the arrow appears only when both do.
        /// If neither index is in range, nothing changes, and the displays keep what they showed
        /// before.
        /// </summary>
        static void ShowFruitValueChange(FarmModel farm, int indexA, int indexB, ValueDisplay displayA, ValueDisplay displayB, Image arrow, Color color)
        {
            bool aExists = indexA >= 0 && indexA < farm.staticModel.fruit_values.Length;
            bool bExists = indexB >= 0 && indexB < farm.staticModel.fruit_values.Length;
            if (aExists && bExists)
            {
                ShowFruitValue(farm, indexA, displayA, color);
                ShowFruitValue(farm, indexB, displayB, color);
                arrow.gameObject.SetActive(true);
            }
            else if (aExists)
            {
                ShowFruitValue(farm, indexA, displayA, color);
                HideFruitValue(displayB);
                arrow.gameObject.SetActive(false);
            }
            else if (bExists)
            {
                HideFruitValue(displayA);
                ShowFruitValue(farm, indexB, displayB, color);
                arrow.gameObject.SetActive(false);
            }
        }

        static void ShowUnknownFruitValue(ValueDisplay display, Color color)
        {
            display.ValueLabel.gameObject.SetActive(true);
            display.Icon.gameObject.SetActive(true);
            display.ValueLabel.text = "????";
            display.ValueLabel.color = color;
        }

        public void OnOutAnimationStart()
        {
            // With the model cleared, Update returns early while the popup is closed.
            _farmModel = null;
        }

        public void OnLeftArrowButtonClick()
        {
            if (!isVisible)
            {
                return;
            }

            // Together with the right arrow's check against the last tier, this keeps the page
            // inside fruit_values.
            if (_currentFruitIndex <= 0)
            {
                return;
            }

            _currentFruitIndex--;
            RefreshFruit();
        }

        public void OnRightArrowButtonClick()
        {
            if (!isVisible)
            {
                return;
            }

            var fruitsCount = _farmModel.staticModel.fruit_values.Length;
            if (_currentFruitIndex >= fruitsCount - 1)
            {
                return;
            }

            _currentFruitIndex++;
            RefreshFruit();
        }

        public void OnEvolveButtonClick()
        {
            if (!isVisible)
            {
                return;
            }

            var model = _gameController.model;

            // Discovering spends the discover price and marks this tier as the highest discovered.
            // It then plays the effect and sound and redraws, so the page shows the fruit and its
            // evolve button.
            if (!_isDiscovered)
            {
                if (model.currentMoney < _discoverPrice)
                {
                    return;
                }

                model.currentMoney -= _discoverPrice;
                _farmModel.fruitLevelDiscovered = _currentFruitIndex;
                discoverFx.Play();
                _musicSystem.PlayUISound("ui_evolution_discover", string.Empty);
                RefreshFruit();

                // In the tutorial the popup closes right after discovering if the player can
                // already afford the evolve price.
                if (_userModel.isTutorialRunning && model.currentMoney >= _evolvePrice)
                {
                    Hide();
                }
            }
            else
            {
                // Money is checked again here because the enabled button is not redrawn when money
                // drops.
                if (model.currentMoney < _evolvePrice)
                {
                    return;
                }
                model.currentMoney -= _evolvePrice;
                // The farm's level becomes the selected tier, and the farm is reset at that level.
                _farmModel.dynamicModel.level = _currentFruitIndex;
                _farmSystem.ResetFarm(_farmModel);

                // The farm system is cast to AirportSystem so its landing areas can be refreshed
                // once the clients are cleared.
                var airportSystem = _farmSystem as AirportSystem;

                NewClientsController.instance.ClearAll();
                airportSystem.LandingAreas.Refresh();

                // Type indexes 0 to 3 each have their own evolution quest type, which is set to
                // the new tier and refreshed as an achievement; any other type index skips this
                // step.
                switch (_farmModel.staticModel.type_index)
                {
                    case 0:
                        _gameController.SetQuestProgress(LocalQuestModel.eType.TOMATO_EVOLUTION, _currentFruitIndex);
                        _gameController.RefreshAchievementProgress(LocalQuestModel.eType.TOMATO_EVOLUTION);
                        break;
                    case 1:
                        _gameController.SetQuestProgress(LocalQuestModel.eType.BANANA_EVOLUTION, _currentFruitIndex);
                        _gameController.RefreshAchievementProgress(LocalQuestModel.eType.BANANA_EVOLUTION);
                        break;
                    case 2:
                        _gameController.SetQuestProgress(LocalQuestModel.eType.COCONUT_EVOLUTION, _currentFruitIndex);
                        _gameController.RefreshAchievementProgress(LocalQuestModel.eType.COCONUT_EVOLUTION);
                        break;
                    case 3:
                        _gameController.SetQuestProgress(LocalQuestModel.eType.WATERMELON_EVOLUTION, _currentFruitIndex);
                        _gameController.RefreshAchievementProgress(LocalQuestModel.eType.WATERMELON_EVOLUTION);
                        break;
                }
                // A new challenge is set only when no quest is current after the reset. Saving
                // comes after every model change, so the stored state holds the new level, the
                // spent money and the quest progress.
                _gameController.ResetQuestProgress();
                if (_gameController.model.currentQuest == null)
                {
                    _gameController.SetNewChallenge();
                }
                _saveSystem.Save();

                // Resets the research popup's scroll history for this farm type, then shows the
                // evolution loading screen for the farm and hides this popup.
                var researchPopup = _menuProvider.GetMenuNow<ResearchPopup>("ResearchPopup");
                researchPopup.ResetScrollHistory(_farmModel.staticModel.type_index);

                _gameController.ShowEvolutionLoading(_farmModel);
                Hide();
            }
        }

        /// <summary>
        /// Swaps to the tab's farm and recomputes the starting page; the button must be a
        /// TabButton, or the cast throws.
        /// </summary>
        void OnTabButtonClick(RadioButton button)
        {
            var tabButton = (TabButton)button;
            SetFarmModel(tabButton.farmModel);
            Refresh();
        }
    }
}
