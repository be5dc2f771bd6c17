/*
 * Tutorial dialog with text, UI sounds and a pulsing touch icon. The loop is built once: the icon
 * shrinks to 0.2 scale and grows back to 1 over 0.15 seconds each, then pauses for 1 second,
 * repeating endlessly. Auto-kill is off, so later openings replay the same sequence.
 */
using TMPro;
using DG.Tweening;
using UnityEngine;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zenject;

namespace zaltanix.idlecats
{
	public class TutorialDialogMenu : IdleCatsBasicMenu {
		[Inject]
		private MusicSystem _musicSystem;

		public TextMeshProUGUI dialogLabel;
		public RectTransform touchIconTransform;

		private const float TWEEN_DURATION = 0.15f;
		private const float TWEEN_INTERVAL = 1f;

		private Sequence _sequence;

		public void OnInAnimationStart() {
			if(_sequence == null) {
				_sequence = DOTween.Sequence();
				_sequence.Append(this.touchIconTransform.DOScale(new Vector3(0.200f, 0.200f, 0.200f), TWEEN_DURATION).SetEase(Ease.InQuad));
				_sequence.Append(this.touchIconTransform.DOScale(new Vector3(1f, 1f, 1f), TWEEN_DURATION).SetEase(Ease.OutQuad));
				_sequence.AppendInterval(TWEEN_INTERVAL);
				_sequence.Pause();
				_sequence.SetAutoKill(false);
				_sequence.SetLoops(-1);
			}
			_sequence.Play();
		}

		public void SetText(string text) {
			this.dialogLabel.text = text;
		}

		public void PlaySound(string sound) {
			_musicSystem.PlayUISound(sound);
		}
	}
}
