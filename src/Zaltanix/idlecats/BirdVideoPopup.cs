/*
 * Offers a gold or gem gift in exchange for watching a rewarded video. SetGift must run before the
 * popup shows, because OnInAnimationStart reads the gift to fill the icon and label and also
 * preloads the video. Accepting records the server time and shows the video. The callback then
 * either closes the popup or gives the gift: gold is added locally, while gems go through a server
 * claim call. While each gift is handed over, the matching main-menu counter is locked and a
 * flying resource widget is launched from the popup.
 */
using Zaltanix.Core.Game;
using Zaltanix.Core.Game.AssetsProviders;

using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats {
    public class BirdVideoPopup : IdleCatsBasicPopup {
        public Image giftIcon;
        public TextMeshProUGUI giftLabel;

        [Inject] private video.VideoAdSystem _videoSystem;
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private GameController _gameController;
        [Inject] private ui.MenuProvider _menuProvider;
        [Inject] private DiContainer _zenject;
        [Inject] private coreserver.controllers.ServerTimeController _serverTimeController;
        private int _videoStartTimestamp;

        private eGiftType _giftType;
        private double _giftAmount;

        /// <summary>
        /// Added between the amount and its unit so the unit shows in this colour.
        /// </summary>
        private const string COLOR_INFIX = " <color=#53616FFF>";

        public void SetGift(eGiftType newGiftType, double newGiftAmount) {
            this._giftType = newGiftType;
            this._giftAmount = newGiftAmount;
        }

        public void OnInAnimationStart() {
            _videoSystem.PreloadVideo();
            if(_giftType == eGiftType.GOLD) {
                string longUnit;
                string longGift = _giftAmount.ToLongUnit(out longUnit);
                giftLabel.text = longGift + COLOR_INFIX + longUnit;
                giftIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_gold",false,CleanType.ON_EXIT_SCENE);
            } else {
                giftIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_gem",false,CleanType.ON_EXIT_SCENE);
                giftLabel.text = _giftAmount.ToDotSeparated("N0") + COLOR_INFIX + Language.Get("gems", "RESOURCES");
            }
        }

        public void OnAcceptButtonClick() {
            this._videoStartTimestamp = _serverTimeController.GetServerTimestamp();
            _videoSystem.ShowVideo("bird_video",OnVideoShown);
        }

        public void OnCancelButtonClick() {
            Hide();
        }

        public override void OnPopupBackgroundClick() {
            // Nothing
        }

        /// <summary>
        /// A failed video closes the popup with no gift only when it ends less than 15 after the
        /// start timestamp. Example: start 1000 and failure at 1010 gives 1015 &gt; 1010, so the
        /// popup hides; failure at 1020 grants the gift anyway.
        /// </summary>
        private void OnVideoShown(bool success) {
            if(!success && this._videoStartTimestamp + 15 > _serverTimeController.GetServerTimestamp()) {
                Hide();    
            } else {
                GiveGift();
            }
        }

        private void GiveGift() {
            if(this._giftType == eGiftType.GOLD) {
                GiveGold();
            } else {
                GiveGems();
            }
        }

        private void GiveGold() {
            // The menu is fetched only if it already exists; every later use checks it for null.
            var mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
            if(mainMenu != null) {
                mainMenu.LockMoney();
            }
            var pool = WidgetPool.instance;
            bool isFlying = false;
            if(pool != null) {
                GameObject flyingGold = pool.getObject("FlyingGoldWidget");
                if(flyingGold != null) {
                    var flyingGoldWidget = flyingGold.GetComponent<FlyingResourceWidget>();
                    if(flyingGoldWidget != null) {
                        flyingGoldWidget.Init(this.transform.position);
                        isFlying = true;
                    }
                }
            }
            // Money is added after the flying widget has been started and the counter locked.
            if(_gameController != null && _gameController.model != null) {
                _gameController.model.AddMoney(_giftAmount);
            }
            // With no flying widget to unlock it, the money display is unlocked here.
            if(!isFlying && mainMenu != null) {
                mainMenu.UnlockMoney();
            }
            Hide();
        }

        /// <summary>
        /// Gems come from a server call, so the lock holds until its callback runs.
        /// </summary>
        private void GiveGems() {
            var mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
            if(mainMenu != null) {
                mainMenu.LockGems();
            }
            CallDroneClaim callDroneClaim = _zenject.Resolve<CallDroneClaim>();
            // On success the gem counter is unlocked here only when no flying widget can be
            // started; the popup then closes.
            callDroneClaim.Call((callObject) => {
                var pool = WidgetPool.instance;
                if(pool != null) {
                    GameObject flyingGems = pool.getObject("FlyingGemsWidget");
                    if(flyingGems != null) {
                        var flyingGemsWidget = flyingGems.GetComponent<FlyingResourceWidget>();
                        if(flyingGemsWidget != null) {
                            flyingGemsWidget.Init(this.transform.position);
                        } else if(mainMenu != null) {
                            mainMenu.UnlockGems();
                        }
                    } else if(mainMenu != null) {
                        mainMenu.UnlockGems();
                    }
                } else if(mainMenu != null) {
                    mainMenu.UnlockGems();
                }
                Hide();
            }, (callObject) => {
                if(mainMenu != null) {
                    mainMenu.UnlockGems();
                }
            });
        }

        #region ENUM
        public enum eGiftType {
            GOLD,
            GEMS
        }
        #endregion
    }
}
