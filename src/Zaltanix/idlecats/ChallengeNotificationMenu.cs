/*
 * Shows a short challenge notice that hides itself three seconds after the last call.
 * ShowAsCompleted sets a rank emblem from its tier and ShowAsAvailable clears it; both go through
 * CommonShow. CommonShow restarts the hide timer, and when the menu is already visible it runs
 * OnInAnimationStart itself so the new text and icon appear at once. OnInAnimationStart plays the
 * open sound and picks the title and icon based on whether an emblem name is set.
 */
using System.Collections;
using System.Collections.Generic;
using zaltanix.challenges;
using Zaltanix.Core.Game;
using zaltanix.infinitepower;
using zaltanix.sync;
using zaltanix.ui;
using zaltanix.video;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;

namespace zaltanix.idlecats {
    public class ChallengeNotificationMenu : IdleCatsBasicMenu {

        [Inject] private MusicSystem _musicSystem;
        [Inject] private ColorLibrary _colorLibrary;
        [Inject] private IAssetProvider _assetProvider;

        public string openSound;
        public TextMeshProUGUI title;
        public Image rankIcon;

        private const string DEFAULT_RANK_ICON = "icon_emblem_1";

        private static Color _availableColor;
        private static Color _completedColor;
        private static bool _isStaticInitialized;

        private string _rankIcon;
        
        private Coroutine _waitAndHideCoroutine;

        public void ShowAsCompleted(int rankTier) {
            // For example, tier 3 gives "icon_emblem_3".
            _rankIcon = "icon_emblem_" + rankTier;

            CommonShow();
        }

        public void ShowAsAvailable() {
            _rankIcon = null;
            CommonShow();
        }

        private void CommonShow() {
            // Stopping the running timer first means a second notice gets its full three seconds
            // and is not hidden by the first one's timer.
            if(this._waitAndHideCoroutine != null) {
                StopCoroutine(this._waitAndHideCoroutine);
                this._waitAndHideCoroutine = null;
            }
            if(!this.isVisible) {
                this.Show();
            } else {
                OnInAnimationStart();
            }
            this._waitAndHideCoroutine = this.StartCoroutine(WaitAndHide());
        }

        private IEnumerator WaitAndHide() {
            yield return new WaitForSeconds(3);
            this.Hide();
        }
        
        public void OnInAnimationStart() {
            this._musicSystem.PlayUISound("ui_menu_open", openSound);    
            if(!_isStaticInitialized) {
                _isStaticInitialized = true;
                _availableColor = _colorLibrary.GetAssociatedColor("challengeNotificationMenuAvailable");
                _completedColor = _colorLibrary.GetAssociatedColor("challengeNotificationMenuCompleted");
            }
            // A null or empty emblem name means "available", which uses the localized available
            // title and the default emblem.
            if(string.IsNullOrEmpty(this._rankIcon)) {
                this.title.text = Language.Get("UI_CHALLENGE_NOTIFICATION_MENU_AVAILABLE", "UI");
                this.rankIcon.sprite = this._assetProvider.ProvideResourceByName<Sprite>(DEFAULT_RANK_ICON, false, CleanType.ON_EXIT_SCENE);
            } else {
                this.title.text = Language.Get("UI_CHALLENGE_NOTIFICATION_MENU_COMPLETED", "UI");
                this.rankIcon.sprite = this._assetProvider.ProvideResourceByName<Sprite>(this._rankIcon, false, CleanType.ON_EXIT_SCENE);
            }
        }
    }
}
