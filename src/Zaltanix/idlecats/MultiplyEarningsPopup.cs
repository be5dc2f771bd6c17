/*
 * Runs the popup where players watch a video ad to extend the earnings power-up and claim the
 * periodic gem prize. OnInAnimationStart preloads a video and sets the static texts, bars and time
 * marks. Update refreshes the remaining time every frame and selects the gem-prize state. Watching
 * a video records the start time and, through OnVideoShown, adds the power-up. Claiming locks the
 * main menu gem label while the server call and the flying gems animation run.
 */
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.ui;
using zaltanix.video;
using Zaltanix.Core.Game.Base.Model.Sales.Calls;
using Zaltanix.Core.Game.Utils;
using ExtensionMethods = Zaltanix.Core.Game.Utils.ExtensionMethods;
using coreserver.controllers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats {
    public class MultiplyEarningsPopup : IdleCatsBasicPopup {
        [Inject] protected VideoAdSystem _videoSystem;
        [Inject] protected GameController _gameController;
        [Inject] protected GameStaticModel _gameStaticModel;
        [Inject] protected zaltanix.coreserver.controllers.ServerTimeController _serverTimeController;
        [Inject] protected corebase.user.UserController _userController;
        [Inject] protected ColorLibrary _colorLibrary;
        [Inject] protected MenuProvider _menuProvider;
        [Inject] protected DiContainer _zenject;
        [Inject(Id="localplayer")] protected corebase.user.UserModel _userModel;
        
        public TextMeshProUGUI descriptionLabel;
        public TextMeshProUGUI maxDurationLabel;
        public TextMeshProUGUI timeLeftLabel;
        public Slider maxTimeBar;
        public Slider timeLeftBar;
        public Slider nextTimeLeftBar;
        public TextMeshProUGUI requiresOnlineLabel;
        public BasicButton watchMoreButton;
        public BasicButton disabledWatchMoreButton;
        public TextMeshProUGUI comebackLabel;
        public TextMeshProUGUI comebackGemsLabel;
        public TextMeshProUGUI nextLabel;
        public TextMeshProUGUI nextGemsLabel;
        public BasicButton claimButton;
        public TextMeshProUGUI[] timeLabels;
        /// <summary>
        /// Server time at which the last video was requested. OnVideoShown compares against it to
        /// treat very short failures differently.
        /// </summary>
        private int _videoStartTimestamp;
        /// <summary>
        /// Colour caching here is per instance, unlike the static colours in MainMenu.
        /// </summary>
        private bool _isColorInitialized = false;
        private Color _timeMarkColor;

        public void OnInAnimationStart()
        {
            if(!_isColorInitialized) {
                _isColorInitialized = true;
                _timeMarkColor = _colorLibrary.GetAssociatedColor("timeMarkColor");
            }

            _videoSystem.PreloadVideo(null);

            GameConfigStaticModel gameConfigStaticModel = _gameStaticModel.GetGameConfig();
            descriptionLabel.text = string.Format(
                Language.Get("UI_MULTIPLY_EARNINGS_DESC", "UI"),
                gameConfigStaticModel.video_power_up,
                _gameController.GetVideoBonusDuration().ToShortReadableTime(2, ExtensionMethods.TIME_UNIT.SECOND, ExtensionMethods.TIME_UNIT.DAY)
            );

            maxDurationLabel.text = _gameController.GetMaxVideoPowerUpDuration().ToLongReadableTime(2, ExtensionMethods.TIME_UNIT.SECOND, ExtensionMethods.TIME_UNIT.DAY);

            // All three bars are scaled to one day, 86400 seconds, so their values are plain
            // seconds.
            maxTimeBar.maxValue = 24 * 60 * 60;
            timeLeftBar.maxValue = 24 * 60 * 60;
            nextTimeLeftBar.maxValue = 24 * 60 * 60;

            float maxDuration = _gameController.GetMaxVideoPowerUpDuration();
            // Colours labels whose mark, at i times 4 hours, fits within the maximum duration. It
            // skips index 3 and stops at the first mark beyond it. With a 10-hour maximum, indices
            // 0, 1 and 2 are coloured and index 4, at 16 hours, ends the loop.
            for (int i = 0; i < this.timeLabels.Length; i++) {
                if (i == 3) continue;
                if (maxDuration >= i * 4 * 60 * 60) {
                    timeLabels[i].color = this._timeMarkColor;
                } else {
                    break;
                }
            }
            maxTimeBar.value = maxDuration;

            if(_userController.View.Model.isOffline) {
                watchMoreButton.gameObject.SetActive(false);
                disabledWatchMoreButton.gameObject.SetActive(true);
                requiresOnlineLabel.gameObject.SetActive(true);
            }
            else {
                watchMoreButton.gameObject.SetActive(true);
                disabledWatchMoreButton.gameObject.SetActive(false);
                requiresOnlineLabel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Picks one of three states. During the cooldown it shows a countdown with the reward. A
        /// pending prize shows the claim button. Otherwise it shows the next reward. The reward is
        /// video_base_amount + video_reward_steps * video_step_amount, so 5 + 2 * 3 gives 11.
        /// </summary>
        private void RefreshGemsPrize()
        {
            int currentTimestamp = _serverTimeController.GetServerTimestamp();
            ConfigurationStaticModel configurationStaticModel = _gameStaticModel.GetConfiguration();
            int availableTimestamp = _userModel.video_reward_time + configurationStaticModel.video_wait_time;

            if(currentTimestamp < availableTimestamp) {
                comebackLabel.gameObject.SetActive(true);
                nextLabel.gameObject.SetActive(false);
                claimButton.gameObject.SetActive(false);

                int timeLeft = availableTimestamp - currentTimestamp;
                int gemReward = configurationStaticModel.video_base_amount + _userModel.video_reward_steps * configurationStaticModel.video_step_amount;

                comebackLabel.text = string.Format(
                    Language.Get("UI_MULTIPLY_EARNING_COMEBACK", "UI"),
                    timeLeft.ToCronometer(ExtensionMethods.TIME_UNIT.SECOND, ExtensionMethods.TIME_UNIT.HOUR)
                );
                comebackGemsLabel.text = "+" + gemReward + Language.Get("gems", "RESOURCES");
            }
            else {
                if(_gameController.model.videoPrizeToCollect) {
                    comebackLabel.gameObject.SetActive(false);
                    nextLabel.gameObject.SetActive(false);
                    claimButton.gameObject.SetActive(true);
                }
                else {
                    comebackLabel.gameObject.SetActive(false);
                    nextLabel.gameObject.SetActive(true);
                    claimButton.gameObject.SetActive(false);

                    int gemReward = configurationStaticModel.video_base_amount + _userModel.video_reward_steps * configurationStaticModel.video_step_amount;
                    nextGemsLabel.text = "+" + gemReward + Language.Get("gems", "RESOURCES");
                }
            }
        }

        public void OnWatchMoreButtonClick()
        {
            _videoStartTimestamp = _serverTimeController.GetServerTimestamp();
            _videoSystem.ShowVideo("boost", OnVideoShown);
        }

        /// <summary>
        /// A failure within 15 seconds of the request closes the popup without a power-up. A
        /// success, or a failure after 15 seconds or more, still adds the power-up.
        /// </summary>
        private void OnVideoShown(bool success) {
            if(!success) {
                // ads could be disabled by the user
                if(_videoStartTimestamp + 15 > _serverTimeController.GetServerTimestamp()) {
                    Hide();
                    return;
                }
            }
            _gameController.AddVideoPowerUp();
        }

        /// <summary>
        /// Returns early while the canvas is inactive. The next bar shows how much time would
        /// remain after one more video bonus.
        /// </summary>
        private void Update() {
            if(!canvas.isActiveAndEnabled) {
                return;
            }

            int timeLeft = 0;
            int endTimestamp = _gameController.model.finishVideoPowerUpTimestamp;
            int currentTimestamp = _serverTimeController.GetServerTimestamp();
            if(endTimestamp > currentTimestamp) {
                timeLeft = endTimestamp - currentTimestamp;
            }
            timeLeftLabel.text = timeLeft.ToShortReadableTime(-1, ExtensionMethods.TIME_UNIT.SECOND, ExtensionMethods.TIME_UNIT.DAY);

            // At 12 hours or more remaining, the prize is marked collectable, which
            // RefreshGemsPrize turns into the claim button.
            if(timeLeft >= 12 * 60 * 60) {
                _gameController.model.videoPrizeToCollect = true;
            }

            timeLeftBar.value = (float)timeLeft;
            nextTimeLeftBar.value = timeLeft + _gameController.GetVideoBonusDuration();

            RefreshGemsPrize();
        }

        public void OnClaimButtonClick()
        {
            // this is to avoid a race condition that occurs when there are more than one flying gem widget on screen, that is
            // when the quest screen is shown at the same time the player claims the video prize
            MainMenu mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
            if(mainMenu != null) {
                mainMenu.LockGems();
            }

            // On success it takes a flying gems widget from the pool and starts it at the popup's
            // position. If no widget can be obtained, or the call fails, the main menu gems are
            // unlocked directly.
            CallClaimVideoPrize callClaimVideoPrize = _zenject.Resolve<CallClaimVideoPrize>();
            callClaimVideoPrize.Call(
                (callObject) => {
                    WidgetPool widgetPool = WidgetPool.instance;
                    if(widgetPool != null) {
                        GameObject newGameObject = widgetPool.getObject("FlyingGemsWidget");
                        if(newGameObject != null) {
                            FlyingResourceWidget flyingGemsWidget = newGameObject.GetComponent<FlyingResourceWidget>();
                            if(flyingGemsWidget != null) {
                                flyingGemsWidget.Init(transform.position);
                            }
                            else if(mainMenu != null) {
                                mainMenu.UnlockGems();
                            }
                        }
                        else if(mainMenu != null) {
                            mainMenu.UnlockGems();
                        }
                        // The collectable flag is cleared only in the success path and only when
                        // the widget pool exists.
                        _gameController.model.videoPrizeToCollect = false;
                    }
                },
                (callObject) => {
                    if(mainMenu != null) {
                        mainMenu.UnlockGems();
                    }
                }
            );
        }
    }
}
