/*
 * Asks the player for a store review. The description formats the configured
 * app_review_total_money as a short number followed by its unit suffix. Accept opens the store
 * review page and closes the popup; later just closes it.
 */
using Prime31;
using TMPro;
using UnityEngine;
using Zenject;

namespace zaltanix.idlecats
{
	public class ReviewPopup : IdleCatsBasicPopup
	{
		public TextMeshProUGUI descriptionLabel;

		[Inject] private GameStaticModel _gameStaticModel;

		public void OnInAnimationStart()
		{
			double totalMoney = _gameStaticModel.GetGameConfig().app_review_total_money;
			string suffix;
			string totalMoneyString = ExtensionsUtil.ToLongNoDecimalsUnit(totalMoney, out suffix);
			string totalMoneyWithUnit = totalMoneyString + " " + suffix;

			descriptionLabel.text = string.Format(Language.Get("UI_POPUP_FEEDBACK_VALUE", "UI"), totalMoneyWithUnit);
		}

		public void OnAcceptButtonClick()
		{
			EtceteraAndroid.openReviewPageInPlayStore(false);
			this.Hide();
		}

		public void OnLaterButtonClick()
		{
			this.Hide();
		}
	}
}
