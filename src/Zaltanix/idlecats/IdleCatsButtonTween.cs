/*
 * Builds the press and release tweens for a BasicButton frame: each scales the frame over 0.1
 * seconds and can also tint it. Both tweens are paused, non-auto-killing sequences handed to the
 * button, which restarts them on every press. The press tint is the library's "buttonPressed"
 * colour multiplied by the frame's original colour.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using zaltanix.ui;
using Zaltanix.Core.Game.Utils;
using Zenject;
using Zaltanix.Core.Game.AssetsProviders;
using UnityEngine.SceneManagement;

namespace zaltanix.idlecats {
	public class IdleCatsButtonTween : MonoBehaviour {
		private static Vector3 TWEEN_SCALE = new Vector3(0.9f,0.9f,0.9f);
		
		public BasicButton button;
		public Image frame;

		public bool shouldColorTween = true;

		[Inject] private ColorLibrary _colorLibrary;
		private const float TWEEN_DURATION = 0.1f;

		private Color _originalColor;
		private bool _isOriginalColorSet;

		private bool _isInitialized;

		private Sequence _pressedSequence;
		private Sequence _releasedSequence;
		
		/// <summary>
		/// Changing the original colour rebuilds both sequences, because the tint targets are fixed
		/// when the sequences are built.
		/// </summary>
		public void SetOriginalColor(Color newOriginalColor) {
			this._originalColor = newOriginalColor;
			this._isOriginalColorSet = true;
			Initialize();
			CreatePressedSequence();
			CreateReleasedSequence();
		}

		private void Initialize() {
			// The flag is set before SetOriginalColor runs; since that calls Initialize again,
			// setting it later would loop.
			if(!_isInitialized) {
				_isInitialized = true;
				if(this._colorLibrary == null) {
					// Used when injection has not filled the field, for example on an object
					// created without the container.
					this._colorLibrary = ProjectContext.Instance.Container.Resolve<ColorLibrary>();					
				}
				if(!_isOriginalColorSet) {
					this.SetOriginalColor(this.frame.color);					
				}
			}
		}
		
		void Start() {
			Initialize();
			if(this._pressedSequence == null) {
				CreatePressedSequence();                
			}
			if(this._releasedSequence == null) {
				CreateReleasedSequence();
			}
		}

		private void CreatePressedSequence() {
			if(this._pressedSequence != null) {
				this._pressedSequence.Kill();
				this._pressedSequence = null;
			}
			
			RectTransform frameRect = this.frame.GetComponent<RectTransform>();
			Color pressedColor = this._colorLibrary.GetAssociatedColor("buttonPressed");
			// Multiplies channel by channel but keeps the original alpha. Example: original (1,
			// 0.5, 0.2, 0.8) times pressed (0.8, 0.8, 0.8, 1) gives (0.8, 0.4, 0.16, 0.8).
			Color pressedFrameColor = pressedColor * this._originalColor;
			pressedFrameColor.a = this._originalColor.a;
			this._pressedSequence = DOTween.Sequence();
			if(this.shouldColorTween) {
				this._pressedSequence.Join(this.frame.DOColor(pressedFrameColor, TWEEN_DURATION));
			}
			this._pressedSequence.Join(frameRect.DOScale(TWEEN_SCALE, TWEEN_DURATION));
			this._pressedSequence.Pause();
			// Without auto-kill the sequence stays alive after finishing, so BasicButton can
			// Restart it on every press.
			this._pressedSequence.SetAutoKill(false);
			
			this.button.SetPressedTween(this._pressedSequence);
		}

		private void CreateReleasedSequence() {
			if(this._releasedSequence != null) {
				this._releasedSequence.Kill();
				this._releasedSequence = null;
			}
			
			RectTransform frameRect = this.frame.GetComponent<RectTransform>();
			this._releasedSequence = DOTween.Sequence();
			if(this.shouldColorTween) {
				this._releasedSequence.Join(this.frame.DOColor(this._originalColor, TWEEN_DURATION));
			}
			this._releasedSequence.Join(frameRect.DOScale(Vector3.one, TWEEN_DURATION));
			this._releasedSequence.Pause();
			this._releasedSequence.SetAutoKill(false);
			
			this.button.SetReleasedTween(this._releasedSequence);
		}

		/// <summary>
		/// Resets the tint and scale so a button that was disabled mid-press does not reappear
		/// shrunk or darkened.
		/// </summary>
		private void OnEnable() {
			Initialize();
			if(this.shouldColorTween) {
				this.frame.color = this._originalColor;				
			}
			RectTransform frameRect = this.frame.GetComponent<RectTransform>();
			frameRect.localScale = Vector3.one;
		}

	}
}
