/*
 * Full-screen popup that shows the total seeds and the seeds just earned. It plays its "Show"
 * animation with the UI faded out, then fades the UI in and plays money particles when asked.
 * Background taps do nothing, and the native back button brings up the quit alert instead of
 * closing it.
 */
using Zaltanix.Core.Audio;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Controllers.Scenes;
using zaltanix.idlecats;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Zenject;

namespace zaltanix.ui
{
	public class PrestigeLoadingScreen : PopupMenu
	{
		public CanvasGroup uiCanvasGroup;
		public TextMeshProUGUI totalSeedsLabel;
		public TextMeshProUGUI seedsEarnedLabel;

		[Header("Animation"), SerializeField]
		private Animator _animator;

		[SerializeField]
		private ParticleSystem _moneyParticles;

		public void SetTotalSeeds(double totalSeeds)
		{
			totalSeedsLabel.text = totalSeeds.ToDotSeparated("N0");
		}

		public void SetSeedsEarned(double seedsEarned)
		{
			seedsEarnedLabel.text = "+" + seedsEarned.ToDotSeparated("N0");
		}

		public void OnInAnimationStart()
		{
			// The UI starts fully transparent. ShowUiCanvasGroup later fades it to 1 over one
			// second.
			uiCanvasGroup.alpha = 0.0f;
			_animator.Play("Show");
		}

		public void ShowUiCanvasGroup()
		{
			uiCanvasGroup.DOFade(1f, 1f);
		}

		/// <summary>
		/// Left empty so a background tap cannot close this screen.
		/// </summary>
		public override void OnPopupBackgroundClick()
		{
		}

		public override void OnNativeBackButtonClick()
		{
			NativeBackButtonController.ShowQuitAlert();
		}

		public void PlayMoneyParticles()
		{
			// The money particles are optional; without them this does nothing.
			if (_moneyParticles == null)
				return;

			_moneyParticles.Play();
		}
	}
}
