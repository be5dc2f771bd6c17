/*
 * A button component that plays a click sound and runs pressed/released tweens from pointer
 * events. Tweens are handed in from outside, for example by IdleCatsButtonTween, and any tween
 * being replaced is killed first. The pressed look follows the pointer only while a press is held:
 * leaving the button plays the release, and coming back plays the press again. SetSuccessCallback
 * rebuilds the onClick listeners and marks the sound as wired so that Start does not add it a
 * second time.
 */
using zaltanix.ui;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats {
    public class BasicButton : MonoBehaviour,
        IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
        [Inject] private MusicSystem _musicSystem;
        
        public Button button;
        public DoozyUI.UIButton uiButton;
        public TextMeshProUGUI label;
        public Image icon;

        protected Tween _pressedTween;
        protected Tween _releasedTween;

        private bool _isPressed;
        /// <summary>
        /// Tracks which tween last played, so each tween plays once per change instead of once per
        /// pointer event.
        /// </summary>
        private bool _shownAsPressed;

        private bool _isSoundInitialized;
        public bool isBackButton;
        public string clickSound;

        /// <summary>
        /// When SetSuccessCallback has already run, SoundClick is already on the listener list
        /// through RemoveCallbacks.
        /// </summary>
        void Start() {
            if(_isSoundInitialized) {
                return;
            }
            if(this.button != null) {
                this.button.onClick.AddListener(SoundClick);    
            }
        }

        private void SoundClick() {
            _musicSystem.PlayButtonClick(this.isBackButton,this.clickSound);
        }

        public void SetPressedTween(Tween pressedTween) {
            if(this._pressedTween != null) {
                this._pressedTween.Kill();
            }
            this._pressedTween = pressedTween;
        }
        
        public void SetReleasedTween(Tween releasedTween) {
            if(this._releasedTween != null) {
                this._releasedTween.Kill();
            }
            this._releasedTween = releasedTween;
        }

        public void SetSuccessCallback(UnityAction callback) {
            
            _isSoundInitialized = true;
            RemoveCallbacks();
            this.button.onClick.AddListener(callback);

        }

        /// <summary>
        /// Clears every listener but then adds back the UIButton click (when one is set) and the
        /// sound, so those two survive a "remove".
        /// </summary>
        public void RemoveCallbacks() {
            this.button.onClick.RemoveAllListeners();
            if(this.uiButton != null) {
                this.button.onClick.AddListener(uiButton.ExecuteButtonClick);
            }
            this.button.onClick.AddListener(SoundClick);
        }

        /// <summary>
        /// Records that a press is held, so later Enter and Exit events know whether to switch the
        /// look.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData) {
            this._isPressed = true;
            PlayPressedTween();
        }

        public void OnPointerUp(PointerEventData eventData) {
            this._isPressed = false;
            PlayReleasedTween();
        }

        private void PlayPressedTween() {
            if(this._shownAsPressed) {
                return;
            }
            this._shownAsPressed = true;
            if(this._pressedTween != null) {
                // The sequence is restarted paused and then played forward, so a press cut off
                // part-way always runs again from its first frame.
                this._pressedTween.Restart(true);
                this._pressedTween.PlayForward();
            }
        }

        private void PlayReleasedTween() {
            if(!this._shownAsPressed) {
                return;
            }
            this._shownAsPressed = false;
            if(this._releasedTween != null) {
                this._releasedTween.Restart(true);
                this._releasedTween.PlayForward();
            } else if(this._pressedTween != null) {
                this._pressedTween.Goto(float.PositiveInfinity,false);
                this._pressedTween.PlayBackwards();
            }
        }

        public void OnPointerEnter(PointerEventData eventData) {
            if(!this._isPressed) {
                return;
            }
            
            PlayPressedTween();
        }

        /// <summary>
        /// Dragging off a held button shows it as released, but _isPressed stays true so
        /// re-entering presses it again.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData) {
            if(!this._isPressed) {
                return;
            }
            PlayReleasedTween();
        }
    }
}
