/*
 * Shows the challenges scroller as the popup animates in, hides it once out, and closes the popup
 * when a challenge is claimed.
 */
using UnityEngine;
using DG.Tweening;

using zaltanix.ui;

namespace zaltanix.idlecats
{
	public class ChallengesPopup : IdleCatsBasicPopup
	{
		public ChallengesScroller challengesScroller;
		
		public void OnInAnimationStart()
		{
			challengesScroller.SetClaimCallback(OnClaimChallenge);
			challengesScroller.Show();
		}
		
		public void OnOutAnimationFinish()
		{
			challengesScroller.Hide();
		}
		
		void OnClaimChallenge()
		{
			Hide();
		}
	}
}
