/*
 * Shows a money amount as a shortened number and its unit, and hides itself three seconds after
 * each Show. SetMoney must come before Show, since Show reads the stored amount.
 */
using Zaltanix.Core.Game.Utils;
using TMPro;
using System.Collections;
using UnityEngine;

namespace zaltanix.idlecats
{
	public class BirdGiftWidget : MonoBehaviour
	{
		public TextMeshProUGUI moneyLabel;
		public TextMeshProUGUI moneyUnitLabel;

		private double _money;
		private Coroutine _waitAndHideCoroutine;

		public void SetMoney(double newMoney)
		{
			_money = newMoney;
		}

		public void Show()
		{
			string unit;
			string shortMoney = _money.ToShortUnit(out unit);
			moneyLabel.text = shortMoney;
			moneyUnitLabel.text = unit;

			gameObject.SetActive(true);

			// Cancels any running timer, so a repeated Show restarts the three-second wait instead
			// of hiding early.
			StopWaitAndHide();
			_waitAndHideCoroutine = StartCoroutine(WaitAndHide());
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			StopWaitAndHide();
		}

		private void StopWaitAndHide()
		{
			if (_waitAndHideCoroutine != null)
			{
				StopCoroutine(_waitAndHideCoroutine);
				_waitAndHideCoroutine = null;
			}
		}

		private IEnumerator WaitAndHide()
		{
			yield return new WaitForSeconds(3.0f);
			Hide();
		}
	}
}
