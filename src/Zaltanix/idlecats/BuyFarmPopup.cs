/*
 * Runs the popup for buying the next farm: it shows the farm's frame colour, icon, name, price and
 * seed reward, and while open it keeps switching between an enabled and a disabled build button as
 * money changes. SetFarmTypeIndex must be called before showing. OnInAnimationStart loads the
 * static farm data and sets the flag that turns on polling in Update, and OnOutAnimationStart
 * clears it. Building creates a fresh farm with one research per static research, charges the
 * price, records unlock quests for types 1 to 3, and ends by calling a prestige with the farm's
 * seed reward.
 */
using Zaltanix.Core.Game;
using Zaltanix.Core.Game.AssetsProviders;
using zaltanix.ui;
using DG.Tweening;
using TMPro;
using Zaltanix.Core.Game.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats {
    public class BuyFarmPopup : IdleCatsBasicPopup {

        public Image topFrame;
        public Image icon;

        public TextMeshProUGUI farmNameLabel;
        public TextMeshProUGUI farmPriceLabel;
        public TextMeshProUGUI seedsLabel;

        public BasicButton buildButton;
        public BasicButton disabledBuildButton;

        [Inject] private FarmSystem _farmSystem;
        [Inject] private GameController _gameController;
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private GameStaticModel _gameStaticModel;
        [Inject] private ColorLibrary _colorLibrary;
        [Inject] private ui.MenuProvider _menuProvider;

        /// <summary>
        /// Shared by every instance and filled once, on the first open, from the "tab0", "tab1"...
        /// library colours, one per static farm.
        /// </summary>
        private static Color[] _topFrameColors;
        private static bool _isStaticInitialized;

        private int _farmTypeIndex;
        private FarmStaticModel _farmStaticModel;
        /// <summary>
        /// NONE makes the first RefreshButton after each open set both buttons, whatever state was
        /// shown before.
        /// </summary>
        private eButtonState _buttonState = eButtonState.NONE;
        private double _price;
        
        public enum eButtonState {
            NONE,
            ENABLED,
            DISABLED
        }

        public void SetFarmTypeIndex(int newFarmTypeIndex) {
            this._farmTypeIndex = newFarmTypeIndex;
        }
        
        public void OnInAnimationStart() {
            if(!_isStaticInitialized) {
                int totalFarms = _gameStaticModel.farms.Count;
                _topFrameColors = new Color[totalFarms];
                for(int i = 0; i < totalFarms; i++) {
                    _topFrameColors[i] = _colorLibrary.GetAssociatedColor("tab" + i);
                }
                _isStaticInitialized = true;
            }
            _buttonState = eButtonState.NONE;

            _farmStaticModel = _gameStaticModel.GetFarmByTypeIndex(_farmTypeIndex);

            // The farm type index doubles as the index into the frame colour array, so it must be
            // below the farm count.
            topFrame.color = _topFrameColors[_farmTypeIndex];
            string iconKey = _farmStaticModel.icon + "_evolution_0";
            icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(iconKey, false, CleanType.ON_EXIT_SCENE);

            farmNameLabel.text = Language.Get("FARM_NAME_" + _farmTypeIndex, "FARMS");
            _price = _farmStaticModel.farm_price;

            string shortUnit;
            string shortDisplay = _price.ToShortUnit(out shortUnit);
            // The unit is added after a space only when the formatter returns one.
            if(!string.IsNullOrEmpty(shortUnit)) {
                shortDisplay += " " + shortUnit;
            }
            buildButton.label.text = shortDisplay;
            disabledBuildButton.label.text = shortDisplay;

            string longUnit;
            string longDisplay = _price.ToLongNoDecimalsUnit(out longUnit);
            if(!string.IsNullOrEmpty(longUnit)) {
                longDisplay += " <color=#4A5867FF>" + longUnit;
            }
            farmPriceLabel.text = longDisplay;

            this.seedsLabel.text = "+" + _farmStaticModel.farm_seeds.ToDotSeparated("N0");

            RefreshButton();
        }

        /// <summary>
        /// Clearing the model stops Update from polling while the popup animates out.
        /// </summary>
        public void OnOutAnimationStart() {
            this._farmStaticModel = null;
        }

        void Update() {
            if(this._farmStaticModel == null) {
                return;
            }
            RefreshButton();
        }

        /// <summary>
        /// Toggles the GameObjects only when the state changes, so the per-frame polling does not
        /// call SetActive every frame.
        /// </summary>
        private void RefreshButton() {

            GameModel model = _gameController.model;
            if(model.currentMoney < _price) {
                if(this._buttonState != eButtonState.DISABLED) {
                    this._buttonState = eButtonState.DISABLED;
                    this.disabledBuildButton.gameObject.SetActive(true);
                    this.buildButton.gameObject.SetActive(false);
                }
            } else {
                if(this._buttonState != eButtonState.ENABLED) {
                    this._buttonState = eButtonState.ENABLED;
                    this.disabledBuildButton.gameObject.SetActive(false);
                    this.buildButton.gameObject.SetActive(true);
                }
            }
        }

        public void OnBuildButtonClick() {
            // The new farm's dynamic id is its type index, and every static research is attached
            // to it as a fresh dynamic research.
            FarmDynamicModel farmDynamicModel = new FarmDynamicModel();
            farmDynamicModel.id = _farmTypeIndex;
            FarmStaticModel farmStaticModel = _gameStaticModel.GetFarmByTypeIndex(_farmTypeIndex);
            farmDynamicModel.templateId = farmStaticModel.id;
            FarmModel farmModel = new FarmModel(farmDynamicModel, farmStaticModel);
            foreach(string staticId in _gameStaticModel.Researches) {
                ResearchStaticModel researchStaticModel = _gameStaticModel.GetResearch(staticId);
                ResearchDynamicModel researchDynamicModel = new ResearchDynamicModel();
                researchDynamicModel.templateId = researchStaticModel.id;
                ResearchModel researchModel = new ResearchModel(researchDynamicModel, researchStaticModel);
                farmModel.researches.Add(researchModel);
            }

            _farmSystem.ResetFarm(farmModel);
            _farmSystem.AddModel(farmModel);
            // Money is deducted after the farm is added, with no further check; the enabled button
            // is only shown when money is at least the price.
            _gameController.model.currentMoney -= _price;

            var researchPopup = this._menuProvider.GetMenuNow<ResearchPopup>("ResearchPopup");
            researchPopup.ResetAllScrollHistory();

            double prestigeEarned = _farmSystem.GetPrestigeEarned();
            // The seeds passed to the prestige are the prestige earned so far plus this farm's
            // seed reward.
            double totalSeeds = prestigeEarned + this._farmStaticModel.farm_seeds;
            switch(this._farmTypeIndex) {
                case 1:
                    this._gameController.SetQuestProgress(LocalQuestModel.eType.UNLOCK_BANANA_FARM, 1);
                    this._gameController.RefreshAchievementProgress(LocalQuestModel.eType.UNLOCK_BANANA_FARM);
                    break;
                case 2:
                    this._gameController.SetQuestProgress(LocalQuestModel.eType.UNLOCK_COCONUT_FARM, 1);
                    this._gameController.RefreshAchievementProgress(LocalQuestModel.eType.UNLOCK_COCONUT_FARM);
                    break;
                case 3:
                    this._gameController.SetQuestProgress(LocalQuestModel.eType.UNLOCK_WATERMELON_FARM, 1);
                    this._gameController.RefreshAchievementProgress(LocalQuestModel.eType.UNLOCK_WATERMELON_FARM);
                    break;
            }
            this._gameController.DoPrestige(totalSeeds, true);
            this.Hide();
        }   
    }
}
