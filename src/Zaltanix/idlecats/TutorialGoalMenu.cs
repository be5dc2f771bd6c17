/*
 * Tutorial goal panel; callers set its title and description labels directly.
 */
using TMPro;
using UnityEngine;

namespace zaltanix.idlecats
{
	public class TutorialGoalMenu : IdleCatsBasicMenu {
		public TextMeshProUGUI titleLabel;
		public TextMeshProUGUI descriptionLabel;

		public void OnInAnimationStart() {
		}

		public void SetTitle(string text) {
			this.titleLabel.text = text;
		}

		public void SetDescription(string text) {
			this.descriptionLabel.text = text;
		}
	}
}
