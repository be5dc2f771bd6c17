/*
 * A full-screen loading popup: its particles stop on entry, restart when the in-animation
 * finishes, and the popup hides itself 1.4 seconds later. Background clicks do nothing, and the
 * native back button asks to quit.
 */
using DG.Tweening;
using UnityEngine;

namespace zaltanix.idlecats {
	public class TimeMachineLoadingScreen : zaltanix.ui.PopupMenu
	{
		public ParticleSystem timeParticle;

		public void OnInAnimationStart() {
			this.timeParticle.Stop();
		}

		public void OnInAnimationFinish() {
			this.timeParticle.DORestart();
			this.timeParticle.Play();

			this.StartCoroutine("WaitParticles");
		}

		private System.Collections.IEnumerator WaitParticles() {
			yield return new WaitForSeconds(1.4f);
			this.Hide();
		}

		public override void OnPopupBackgroundClick() {
			//do nothing; this popup cannot be hidden manually.
		}

		public override void OnNativeBackButtonClick() {
			ui.NativeBackButtonController.ShowQuitAlert();
		}
		
	}
}
