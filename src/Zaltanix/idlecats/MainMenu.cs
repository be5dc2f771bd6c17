/*
 * Drives the main game screen: it shows money, gems, earnings, farm bars, tap bonuses,
 * full-storage warnings, boosters, sales, the quest button and the video power-up timer.
 * OnInAnimationStart prepares it, subscribing the gem label, binding widget callbacks, hiding
 * transient widgets and running one Update. Update then rewrites the per-frame labels from the
 * game model and server time. OnOutAnimationStart undoes that state. Lock and unlock calls let
 * other menus freeze the money or gem labels while a flying-resource animation plays, and the
 * click handlers open the matching popups through the menu provider.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Frameworks.Quests.Warehouses;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Utils;
using ExtensionMethods = Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Core.Game.Base.Model.Sales.Calls;
using UnityEngine.UI;
using TMPro;
using Zenject;
using Zaltanix.Core.Game.Authentication;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using zaltanix.input;
using zaltanix.ui;

namespace zaltanix.idlecats
{
    public class MainMenu : IdleCatsBasicMenu
    {
        /// <summary>
        /// Last icon state of the quest button. Comparing against it lets the info text or
        /// challenge notification appear only when the state actually changes.
        /// </summary>
        public enum eQuestMode
        {
            NONE,
            COMPLETED,
            IN_PROGRESS
        }

        public PlantBarWidget[] plantBarWidgets;
        public RectTransform fruitsFrameTransform;
        public TextMeshProUGUI moneyLabel;
        public TextMeshProUGUI moneyUnitLabel;
        public TextMeshProUGUI gemsLabel;
        public TextMeshProUGUI moneyEarningsLabel;
        public TextMeshProUGUI moneyEarningsUnitLabel;
        public TapBonusWidget[] tapBonusWidgets;
        public VerticalLayoutGroup tapBonusesLayout;
        public BirdGiftWidget birdGiftWidget;
        public BoosterBonusWidget[] boosterBonusWidgets;
        public FullWarningWidget[] fullWarningWidgets;
        public VerticalLayoutGroup fullWarningsLayout;
        public GameObject videoPowerUpLabel;
        public GameObject timeLeftContainer;
        public TextMeshProUGUI timeLeftLabel;
        public SaleButtonWidget[] saleButtonWidgets;
        public BasicButton shopButton;
        public GameObject bottomUIWidget;
        public GameObject topButtonsWidget;
        public BasicButton prestigeButton;
        public Animator videoButtonAnimator;
        public BasicButton questButton;
        public ParticleSystem plantsSelectorFx;
        public QuestInfoWidget questInfoWidget;
        public BasicButton googlePlayButton;
        public GameObject boosterInventoryNotificationIcon;
        public BasicButton boosterInventoryButton;
        public ParticleSystem videoRewardParticles;

        [Inject] private GameController _gameController;
        [Inject] private FarmSystem _farmSystem;
        [Inject] private MapSystem _mapSystem;
        [Inject] private UserController _userController;
        [Inject] private ServerTimeController _serverTimeController;
        [Inject] private FilteredInputModule _inputModule;
        [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
        [Inject(Id = "localplayer")] private UserModel _userModel;
        [Inject] private Zaltanix.Core.Game.AssetsProviders.IAssetProvider _assetProvider;
        [Inject] private ColorLibrary _colorLibrary;
        [Inject] private IAuthenticationSystem _authenticateSystem;
        [Inject] private QuestsGroupsWarehouse _questsGroupsWarehouse;
        [Inject] private GameStaticModel _gameStaticModel;

        /// <summary>
        /// Heights for the fruits frame, indexed by farm count minus one. One farm gives 90 and
        /// four farms give 300, so this table covers one to four farms.
        /// </summary>
        private float[] fruitsFrameHeights = { 90, 165, 232, 300 };

        /// <summary>
        /// While true, the gem subscription leaves the gem label as it is. UnlockGems clears it and
        /// writes the current amount.
        /// </summary>
        private bool _lockGems = false;
        /// <summary>
        /// While true, Update skips RefreshMoney, so the money label keeps its value until
        /// UnlockMoney refreshes it.
        /// </summary>
        private bool _lockMoney = false;
        /// <summary>
        /// Held only between OnInAnimationStart and OnOutAnimationStart. RefreshChallengeButton
        /// reads its quests, so the challenge branch expects the menu to be shown.
        /// </summary>
        private QuestGroup _challengesGroup;
        private eQuestMode _questMode = eQuestMode.NONE;
        private IDisposable _gemsSubscription;

        /// <summary>
        /// These colours are static, so they are shared by every MainMenu instance and read from
        /// the colour library only on the first show.
        /// </summary>
        private static bool _isStaticInitialized = false;
        private static Color _googlePlayButtonConnectedColor;
        private static Color _googlePlayButtonDisconnectedColor;
        private static Color _tapBonusWidgetColorGreen;
        private static Color _tapBonusWidgetColorPurple;

        /// <summary>
        /// Restores the shop, bottom and top widgets hidden by DisableTopUI and DisableBottomUI,
        /// then re-evaluates which sale buttons should show.
        /// </summary>
        public void EnableUI()
        {
            shopButton.gameObject.SetActive(true);
            bottomUIWidget.SetActive(true);
            topButtonsWidget.SetActive(true);

            CheckSale();
        }

        public void DisableTopUI()
        {
            shopButton.gameObject.SetActive(false);
            topButtonsWidget.SetActive(false);
        }

        public void DisableBottomUI()
        {
            bottomUIWidget.SetActive(false);
        }

        public void LockGems()
        {
            _lockGems = true;
        }

        public void UnlockGems()
        {
            _lockGems = false;
            gemsLabel.text = _userController.GetResourceAmount("gems").ToDotSeparated("N0");
        }

        public void LockMoney()
        {
            _lockMoney = true;
        }

        public void UnlockMoney()
        {
            _lockMoney = false;
            RefreshMoney();
        }

        /// <summary>
        /// Statics are filled once here because they depend on the injected colour library, which
        /// exists only on an instance.
        /// </summary>
        public void OnInAnimationStart()
        {
            if(!_isStaticInitialized) {
                _isStaticInitialized = true;
                _googlePlayButtonConnectedColor = _colorLibrary.GetAssociatedColor("googlePlayButtonConnected");
                _googlePlayButtonDisconnectedColor = _colorLibrary.GetAssociatedColor("googlePlayButtonDisconnected");
                _tapBonusWidgetColorGreen = _colorLibrary.GetAssociatedColor("tapBonusWidgetColorGreen");
                _tapBonusWidgetColorPurple = _colorLibrary.GetAssociatedColor("tapBonusWidgetColorPurple");
            }

            _challengesGroup = _questsGroupsWarehouse.Find("CHALLENGES");
            // The subscription writes the gem count straight to the label unless gems are locked.
            // While a flying-gems animation holds the lock, the label keeps its old value until
            // UnlockGems writes the current amount. It is dropped when the menu hides or goes.
            _gemsSubscription = _userController.SubscribeLocal("gems", (gems) => {
                if(!_lockGems) {
                    gemsLabel.text = gems.ToDotSeparated("N0");
                }
            });

            // Camera movement and zoom are enabled, under the conditions checked in GetFocus,
            // whenever the menu appears.
            GetFocus();

            RefreshPlantBarWidgets();

			for(int k = 0; k < tapBonusWidgets.Length; k++) {
                TapBonusWidget tapBonusWidget = tapBonusWidgets[k];
                tapBonusWidget.ForceHide();
            }

            birdGiftWidget.Hide();

			// Warning widgets come in pairs per farm: even indices are crop warnings and odd
			// indices are vehicle warnings. Update reads them in the same layout, at k*2 and
			// k*2+1.
			for(int k = 0; k < fullWarningWidgets.Length; k++) {
                FullWarningWidget fullWarningWidget = fullWarningWidgets[k];
                if(k%2 == 0) {
                    fullWarningWidget.SetClickCallback(OnCropFullWarningWidgetClick);
                }
                else {
                    fullWarningWidget.SetClickCallback(OnVehicleFullWarningWidgetClick);
                }
                fullWarningWidget.ForceHide();
            }

            CheckSale();

            for(int k = 0; k < boosterBonusWidgets.Length; k++) {
                BoosterBonusWidget boosterBonusWidget = boosterBonusWidgets[k];
                boosterBonusWidget.ForceHide();
            }

            RefreshNewQuestButton();
            RefreshBoosterInventoryNotificationIcon();

            googlePlayButton.gameObject.SetActive(true);
            // Sets the button colour to the current authentication state before the first frame.
            RefreshSocialStatus();

            // Running Update once here fills every label right away instead of leaving stale
            // values from the last time the menu was shown.
            Update();
        }

        /// <summary>
        /// Reverses OnInAnimationStart. It drops the gem subscription and the challenges group,
        /// clears both locks so the next show starts unlocked, stops the selector effect and
        /// releases camera control.
        /// </summary>
        public void OnOutAnimationStart()
        {
            if(_gemsSubscription != null) {
                _userController.UnSubscribeLocal(_gemsSubscription);
                _gemsSubscription = null;
            }
            _challengesGroup = null;
            _lockMoney = false;
            _lockGems = false;
            plantsSelectorFx.Stop();

            LoseFocus();
        }

        /// <summary>A menu destroyed while shown drops its gem subscription too.</summary>
        void OnDestroy()
        {
            if(_gemsSubscription != null) {
                _userController.UnSubscribeLocal(_gemsSubscription);
            }
        }

        /// <summary>
        /// Fills sale buttons in the order of the dynamic model's sales. A sale counts only if its
        /// static info exists and start_time &lt;= now &lt; end_time. Any buttons left over are
        /// hidden. With three buttons and one running sale, button 0 shows it and buttons 1 and 2
        /// are hidden.
        /// </summary>
        public void CheckSale() {
            int saleCount = 0;

            // During a tutorial, after the main tutorial has run this session, or while offline,
            // saleCount stays 0, so the loop below hides every sale button.
            if(!_userModel.isTutorialRunning && !_userModel.wasMainTutorialShownThisSession && !_userModel.isOffline) {
                int timestamp = _serverTimeController.GetServerTimestamp();
                foreach(string saleKey in _gameDynamicModel.Sales)
                {
                    SaleDynamicModel saleDynamicModel = _gameDynamicModel.GetSale(saleKey);
                    SaleInfoStaticModel saleStaticModel = _gameStaticModel.GetSaleInfo(saleDynamicModel.id);
                    if(saleStaticModel != null && timestamp >= saleDynamicModel.start_time && timestamp < saleDynamicModel.end_time)
                    {
                        SaleButtonWidget button = saleButtonWidgets[saleCount];
                        button.SetSaleDynamicModel(saleDynamicModel);
                        button.Show();

                        saleCount++;
                    }
                }
            }

            for(int k = saleCount; k < saleButtonWidgets.Length; k++)
            {
                SaleButtonWidget button = saleButtonWidgets[k];
                button.Hide();
            }
        }

        /// <summary>
        /// Camera control is handed over only when the input module holds no clickable object and a
        /// map controller exists. Otherwise the camera is left untouched.
        /// </summary>
        public override void GetFocus() {
            if(_inputModule.clickableObject == null && _gameController.mapController != null) {
                CameraMovementController cameraController = _gameController.mapController.cameraMovementController;
                cameraController.OnEnable();
                cameraController.cameraZoom.EnableZoom();
            }
        }

        /// <summary>
        /// Uses the same guard as GetFocus, so a camera enabled there is disabled here under the
        /// same conditions.
        /// </summary>
        public override void LoseFocus() {
            if(_inputModule.clickableObject == null && _gameController.mapController != null) {
                CameraMovementController cameraController = _gameController.mapController.cameraMovementController;
                cameraController.OnDisable();
                cameraController.cameraZoom.DisableZoom();
            }
        }

        /// <summary>
        /// Each bar gets its index and the click callback, so OnPlantButtonClick can map the
        /// clicked button back to farm model k. Bars without a model are hidden.
        /// </summary>
        public void RefreshPlantBarWidgets() {
            for(int k = 0; k < plantBarWidgets.Length; k++) {
                PlantBarWidget plantBarWidget = plantBarWidgets[k];

                RadioButton radioButton = plantBarWidget.button;
                radioButton.SetIndex(k);
                radioButton.SetRadioButtonCallback(OnPlantButtonClick);

                FarmModel farmModel = _farmSystem.GetModel(k);
                if(farmModel != null) {
                    plantBarWidget.SetFarmModel(farmModel);
                    plantBarWidget.Show();
                }
                else {
                    plantBarWidget.Hide();
                }
            }

            // The frame height follows the number of farm models. For example, three models select
            // index 2, which is 232.
            int farmModelsCount = _farmSystem.modelManager.models.Count;
            float fruitsFrameHeight = fruitsFrameHeights[farmModelsCount - 1];
            fruitsFrameTransform.sizeDelta = new Vector2(fruitsFrameTransform.sizeDelta.x, fruitsFrameHeight);
        }

        /// <summary>
        /// ToLongUnit returns the shortened number and puts its unit suffix in units, and the two
        /// parts go into separate labels.
        /// </summary>
        public void SetMoney(double money)
        {
            string units;
            moneyLabel.text = money.ToLongUnit(out units);
            moneyUnitLabel.text = units;
        }

        /// <summary>
        /// Resetting to NONE makes the next refresh count as a change, so the quest or challenge
        /// message shows again.
        /// </summary>
        public void RefreshNewQuestButton() {
            _questMode = eQuestMode.NONE;
            RefreshQuestButton();
        }

        /// <summary>
        /// A current local quest and a quest together decide the mode. If either is missing, the
        /// button reflects challenges instead. The info text appears only on a mode change and
        /// never during the tutorial.
        /// </summary>
        public void RefreshQuestButton()
        {
            GameModel model = _gameController.model;
            LocalQuestModel localQuest = model.currentLocalQuest;
            Quest quest = model.currentQuest;

            if(localQuest == null || quest == null) {
                RefreshChallengeButton();
                return;
            }

            // Completion uses only the first local goal value. For example, progress 10 against
            // goal 10 is completed, while progress 9 is in progress.
            double goalValue = quest.Template.local_goal_values[0];
            if(localQuest.progressValue >= goalValue) {
                bool changedToCompletedMode = ShowQuestButtonAsCompleted();
                if(changedToCompletedMode && !_userModel.isTutorialRunning) {
                    questInfoWidget.ShowInfo(Language.Get("UI_MAIN_MENU_QUEST_DIALOG_COMPLETED", "UI"));
                }
            }
            else {
                bool changedToInProgressMode = ShowQuestButtonAsInProgress();
                if(changedToInProgressMode && !_userModel.isTutorialRunning) {
                    questInfoWidget.ShowInfo(Language.Get("UI_MAIN_MENU_QUEST_DIALOG_IN_PROGRESS", "UI"));
                }
            }
        }

        /// <summary>
        /// Returns true only when the mode actually switches, after swapping the icon. Repeated
        /// calls in the same mode do nothing and return false.
        /// </summary>
        private bool ShowQuestButtonAsCompleted()
        {
            if(_questMode != eQuestMode.COMPLETED) {
                _questMode = eQuestMode.COMPLETED;
                questButton.icon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_completed_mission");
                return true;
            }
            return false;
        }

        private bool ShowQuestButtonAsInProgress()
        {
            if(_questMode != eQuestMode.IN_PROGRESS) {
                _questMode = eQuestMode.IN_PROGRESS;
                questButton.icon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_new_mission");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any current local challenge marks the button as completed. Otherwise it is in progress,
        /// and the available notice is shown only if the challenges group has quests.
        /// </summary>
        private void RefreshChallengeButton() {
            if(_gameController.model.currentLocalChallenges.Count > 0) {
                bool changedToCompletedMode = ShowQuestButtonAsCompleted();
                if(changedToCompletedMode && !_userModel.isTutorialRunning) {
                    ChallengeNotificationMenu challengeNotificationMenu = _menuProvider.GetMenuNow<ChallengeNotificationMenu>("ChallengeNotificationMenu");
                    int challengeTier = 1;
                    // Count is above zero here, so the loop always runs once and takes the tier of
                    // the first entry the dictionary enumerates.
                    foreach(KeyValuePair<int, LocalQuestModel> currentLocalChallenge in _gameController.model.currentLocalChallenges) {
                        challengeTier = currentLocalChallenge.Value.tier;
                        break;
                    }
                    challengeNotificationMenu.ShowAsCompleted(challengeTier);
                }
            }
            else {
                bool changedToInProgressMode = ShowQuestButtonAsInProgress();
                if(changedToInProgressMode && !_userModel.isTutorialRunning && _challengesGroup.Data.quests.Length > 0) {
                    ChallengeNotificationMenu challengeNotificationMenu = _menuProvider.GetMenuNow<ChallengeNotificationMenu>("ChallengeNotificationMenu");
                    challengeNotificationMenu.ShowAsAvailable();
                }
            }
        }

        private void RefreshMoney()
        {
            GameModel model = _gameController.model;
            SetMoney(model.currentMoney);
        }

        /// <summary>
        /// Returns early while the game controller is disabled. Otherwise it rewrites money, unless
        /// locked, the earnings rate, the per-farm widgets, the video power-up timer, the reward
        /// particles and the booster timers.
        /// </summary>
        private void Update()
        {               
            if(!_gameController.isEnabled) {
                return;
            }

            GameModel model = _gameController.model;

            if(!_lockMoney) {
                RefreshMoney();
            }            

            string unit;
            moneyEarningsLabel.text = model.moneyEarnings.ToPerSecondUnit(out unit);
            moneyEarningsUnitLabel.text = unit;

            // Per-farm widget arrays are indexed by the model index, so each array needs at least
            // as many entries as there are farm models.
            for(int k = 0; k < _farmSystem.modelManager.models.Count ; k++) {
                FarmModel farmModel = _farmSystem.modelManager.models[k];

                TapBonusWidget tapBonusWidget = tapBonusWidgets[k];

                PlantBarWidget plantBarWidget = plantBarWidgets[k];
                plantBarWidget.plantsLabel.text = farmModel.plants.ToDotSeparated("N0");

                int valuesCount = farmModel.staticModel.fruit_values.Length;
                // The next level is clamped to the last fruit value. With 5 values and
                // fruitLevelDiscovered 4, min(5, 4) gives index 4.
                int fruitIndex = Mathf.Min(farmModel.fruitLevelDiscovered+1, valuesCount-1);
                double discoverPrice = farmModel.staticModel.discover_prices[fruitIndex];

                int evolveIndex = Mathf.Min(farmModel.dynamicModel.level+1, valuesCount-1);
                double evolvePrice = farmModel.staticModel.evolve_prices[evolveIndex];

                // The evolution effect shows when either the discover or evolve price is strictly
                // below current money. Equal money does not trigger it.
                if(discoverPrice < model.currentMoney || evolvePrice < model.currentMoney) {
                    plantBarWidget.ShowEvolutionFx();
                }
                else {
                    plantBarWidget.HideEvolutionFx();
                }

                tapBonusWidget.tapBonusLabel.text = "x" + farmModel.tapValueMultiplier.ToString("0.00");
                float resistancePercentage = farmModel.GetResistancePercentage();
                tapBonusWidget.resistanceBar.value = resistancePercentage;
                int timestamp = _serverTimeController.GetServerTimestamp();
                // The fill bar turns purple while the ULTRA_CAT booster's end time is still ahead
                // of server time.
                int ultraCatEndTimestamp = _gameController.model.GetBoosterEndTimestamp(BoosterStaticModel.eBoosterId.ULTRA_CAT);
                if(ultraCatEndTimestamp > timestamp) {
                    tapBonusWidget.fillBar.color = _tapBonusWidgetColorPurple;
                }
                else {
                    tapBonusWidget.fillBar.color = _tapBonusWidgetColorGreen;
                }

                // The tap bonus stays visible while resistance is under full or a multiplier above
                // 1 applies. It is hidden only at full resistance with multiplier 1 or less.
                if(resistancePercentage < 1f || farmModel.tapValueMultiplier > 1.0f) {
                    tapBonusWidget.Show();
                }
                else {
                    tapBonusWidget.Hide();
                }

                FullWarningWidget cropWarningWidget = fullWarningWidgets[k*2];
                if(farmModel.cropWarningMode == FarmModel.eWarningMode.ENABLED) {
                    cropWarningWidget.Show();
                }
                else {
                    cropWarningWidget.Hide();
                }

                FullWarningWidget vehicleWarningWidget = fullWarningWidgets[k*2+1];
                if(farmModel.vehicleWarningMode == FarmModel.eWarningMode.ENABLED) {
                    vehicleWarningWidget.Show();
                }
                else {
                    vehicleWarningWidget.Hide();
                }
            }

            int finishTimestamp = _gameController.model.finishVideoPowerUpTimestamp;
            int currentTimestamp = _serverTimeController.GetServerTimestamp();
            // Clamped at zero, so an expired power-up shows the video label and never a negative
            // time.
            int timeLeft = Mathf.Max(finishTimestamp - currentTimestamp, 0);
            if(timeLeft > 0)
            {
                videoPowerUpLabel.SetActive(false);
                timeLeftContainer.SetActive(true);
                timeLeftLabel.text = timeLeft.ToShortReadableTime(2, ExtensionMethods.TIME_UNIT.SECOND, ExtensionMethods.TIME_UNIT.DAY);

                // The animator flag is set only while the button is active in the hierarchy.
                // Offline players get no pulsing button.
                if(videoButtonAnimator.gameObject.activeInHierarchy) {
                    videoButtonAnimator.SetBool("Play", false);
                }
            }
            else
            {
                videoPowerUpLabel.SetActive(true);
                timeLeftContainer.SetActive(false);

                if(_userModel.isOffline) {
                    if(videoButtonAnimator.gameObject.activeInHierarchy) {
                        videoButtonAnimator.SetBool("Play", false);
                    }
                }
                else {
                    if(videoButtonAnimator.gameObject.activeInHierarchy) {
                        videoButtonAnimator.SetBool("Play", true);
                    }
                }
            }

            int currentTimestamp2 = _serverTimeController.GetServerTimestamp();
            ConfigurationStaticModel configurationStaticModel = _gameStaticModel.GetConfiguration();
            // The reward becomes available video_wait_time seconds after video_reward_time. For
            // example, 1000 + 3600 makes it available from 4600 on. The isPlaying check means Play
            // is called only on a stopped system.
            int availableTimestamp = _userModel.video_reward_time + configurationStaticModel.video_wait_time;
            if(currentTimestamp2 >= availableTimestamp) {
                if(!videoRewardParticles.isPlaying) {
                    videoRewardParticles.Play();
                }
            }
            else {
                videoRewardParticles.Stop();
            }

            for(int k = 0; k < boosterBonusWidgets.Length; k++) {
                BoosterBonusWidget boosterBonusWidget = boosterBonusWidgets[k];
                // The widget index is cast to the booster id, so the widget order must match the
                // eBoosterId order.
                BoosterStaticModel.eBoosterId boosterId = (BoosterStaticModel.eBoosterId)k;
                int endTimestamp = model.GetBoosterEndTimestamp(boosterId);
                // An end timestamp of 0 or less means no booster was started. An end at or before
                // currentTimestamp, read earlier in this method, also hides the widget.
                if(endTimestamp > 0) {
                    int boosterTimeLeft = endTimestamp - currentTimestamp;
                    if(boosterTimeLeft > 0) {
                        boosterBonusWidget.timeLeftLabel.text =
                            boosterTimeLeft.ToCronometer(
                                ExtensionMethods.TIME_UNIT.SECOND,
                                ExtensionMethods.TIME_UNIT.HOUR
                            );
                        boosterBonusWidget.Show();
                    }
                    else {
                        boosterBonusWidget.Hide();
                    }
                }
                else {
                    boosterBonusWidget.Hide();
                }
            }
        }

        public void OnShopButtonClick()
        {
            ShopPopup shopPopup = _menuProvider.GetMenuNow<ShopPopup>("ShopPopup");
            shopPopup.Show();
        }

        public void OnSettingsButtonClick()
        {
            SettingsPopup settingsPopup = _menuProvider.GetMenuNow<SettingsPopup>("SettingsPopup");
            settingsPopup.Show();
        }

        public void OnPrestigeButtonClick()
        {
            PrestigePopup prestigePopup = _menuProvider.GetMenuNow<PrestigePopup>("PrestigePopup");
            prestigePopup.Show();
        }

        /// <summary>
        /// Opens the quest popup while a local quest exists and falls back to the challenges popup
        /// otherwise, matching what RefreshQuestButton shows.
        /// </summary>
        public void OnQuestButtonClick()
        {
            if(_gameController.model.currentLocalQuest != null) {
                QuestPopup questPopup = _menuProvider.GetMenuNow<QuestPopup>("QuestPopup");
                questPopup.Show();
            }
            else {
                ChallengesPopup challengesPopup = _menuProvider.GetMenuNow<ChallengesPopup>("ChallengesPopup");
                challengesPopup.Show();
            }
        }

        public void OnVideoButtonClick()
        {
            MultiplyEarningsPopup multiplyEarningsPopup = _menuProvider.GetMenuNow<MultiplyEarningsPopup>("MultiplyEarningsPopup");
            multiplyEarningsPopup.Show();
        }

        public void OnPremiumResearchButtonClick()
        {
            PremiumResearchPopup premiumResearchPopup = _menuProvider.GetMenuNow<PremiumResearchPopup>("PremiumResearchPopup");
            premiumResearchPopup.Show();
        }

        public void OnResearchButtonClick()
        {
            ResearchPopup researchPopup = _menuProvider.GetMenuNow<ResearchPopup>("ResearchPopup");
            researchPopup.SetFarmModel(null);
            researchPopup.Show();
        }

        /// <summary>
        /// The farm comes from the widget's own typeIndex, not from its position in
        /// fullWarningWidgets.
        /// </summary>
        private void OnCropFullWarningWidgetClick(FullWarningWidget fullWarningWidget) {
            FarmModel model = _farmSystem.GetModel(fullWarningWidget.typeIndex);
            CropPopup cropPopup = _menuProvider.GetMenuNow<CropPopup>("CropPopup");
            cropPopup.SetFarmModel(model);
            cropPopup.Show();
        }

        private void OnVehicleFullWarningWidgetClick(FullWarningWidget fullWarningWidget) {
            FarmModel model = _farmSystem.GetModel(fullWarningWidget.typeIndex);
            ShippingDepotPopup shippingDepotPopup = _menuProvider.GetMenuNow<ShippingDepotPopup>("ShippingDepotPopup");
            shippingDepotPopup.SetFarmModel(model);
            shippingDepotPopup.Show();
        }

        public void OnPlantButtonClick(RadioButton plantButton)
        {
            EvolutionPopup evolutionPopup = _menuProvider.GetMenuNow<EvolutionPopup>("EvolutionPopup");
            FarmModel model = _farmSystem.GetModel(plantButton.index);
            evolutionPopup.SetFarmModel(model);
            evolutionPopup.Show();
        }

        public void OnBoosterInventoryButtonClick()
        {
            BoosterInventoryPopup boosterInventoryPopup = _menuProvider.GetMenuNow<BoosterInventoryPopup>("BoosterInventoryPopup");
            boosterInventoryPopup.Show();
        }

        /// <summary>
        /// When not authenticated, it authenticates first and shows achievements on success. A
        /// failure only refreshes the button colour and logs the error. When already authenticated,
        /// it opens achievements directly.
        /// </summary>
        public void OnGooglePlayButtonClick()
        {
            if(!_authenticateSystem.IsAuthenticated())
            {
                _authenticateSystem.Authenticate(
                    (info)=> {
                        RefreshSocialStatus();
                        ShowBadges(info);
                    }
                    ,
                    (x) =>
                    {
                        RefreshSocialStatus();
                        Debug.LogError("OnGooglePlayButtonClick Authenticate fail: " + x);
                    }
                );
            }
            else
            {
                ShowBadges(String.Empty);
            }
        }
        

		/// <summary>
		/// When the achievements UI reports back, it stores the current authentication state under
		/// HasBeenAuthenticated and recolours the button to match.
		/// </summary>
		private void ShowBadges(string info)
        {
            Debug.Log("antes de mostrar achievements. User autenticado? " + _authenticateSystem.IsAuthenticated());
			GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI((GooglePlayGames.BasicApi.UIStatus UIStatus) => 
			{

                if(_authenticateSystem.IsAuthenticated())
                    PlayerPrefsX.SetBool("HasBeenAuthenticated", true);
                else
                    PlayerPrefsX.SetBool("HasBeenAuthenticated", false);

                RefreshSocialStatus();

                Debug.Log("despues de mostrar achievements. User autenticado? " + _authenticateSystem.IsAuthenticated());
			});
        }

        public void RefreshSocialStatus()
        {
            if(_authenticateSystem.IsAuthenticated()) {
                googlePlayButton.icon.color = _googlePlayButtonConnectedColor;
            }
            else {
                googlePlayButton.icon.color = _googlePlayButtonDisconnectedColor;
            }
        }

        /// <summary>
        /// The inventory icon is shown whenever the dynamic model holds at least one item.
        /// </summary>
        public void RefreshBoosterInventoryNotificationIcon()
        {
            if(_gameDynamicModel.items.Count > 0) {
                boosterInventoryNotificationIcon.SetActive(true);
            }
            else {
                boosterInventoryNotificationIcon.SetActive(false);
            }
        }
    }
}
