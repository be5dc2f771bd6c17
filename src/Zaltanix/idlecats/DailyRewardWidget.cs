/*
 * Shows one day of the daily reward list: the day name, reward icon and amount, with colours for
 * the day's state. A user quest set with SetQuest takes precedence and gives completed and claimed
 * flags; a static template set with SetStaticQuest is shown with both flags true. The frame is
 * green when claimed, yellow when completed but not claimed, and grey otherwise. Colours are
 * shared by all instances and loaded once on the first Show.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Utils;
using zaltanix.corebase;
using zaltanix.inapp;
using zaltanix.corebase.user;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats
{
	public class DailyRewardWidget : MonoBehaviour
	{
		public Image frame;
		public Image icon;
		public TextMeshProUGUI dayLabel;
		public TextMeshProUGUI amountLabel;
		public Image amountFrame;
		
		[Inject] private GameController _gameController;
		[Inject] private GameStaticModel _gameStaticModel;
		[Inject] private UserController _userController;
		[Inject] private ColorLibrary _colorLibrary;
		[Inject] private NativeInAppSystem _nativeInAppSystem;
		[Inject] private IAssetProvider _assetProvider;
		
		private static Color _frameGreyColor;
		private static Color _frameGreenColor;
		private static Color _frameYellowColor;
		private static Color _labelWhiteColor;
		private static Color _labelBlackColor;
		private static Color _amountFrameBlueColor;
		private static Color _amountFramePurpleColor;
		private static bool _isStaticInitialized = false;

		private InAppStaticModel _inappModel;

		private bool _isProcessing;

		private Quest _quest;
		private QuestStaticModel _questStatic;

		public void SetQuest(Quest quest)
		{
			_quest = quest;
		}

		public void SetStaticQuest(QuestStaticModel questStatic)
		{
			_questStatic = questStatic;
		}

		public void Show()
		{
			gameObject.SetActive(true);

			if (!_isStaticInitialized)
			{
				_frameGreyColor = _colorLibrary.GetAssociatedColor("dailyRewardFrameNext");
				_frameGreenColor = _colorLibrary.GetAssociatedColor("dailyRewardFrameCompleted");
				_frameYellowColor = _colorLibrary.GetAssociatedColor("dailyRewardFrameCollect");
				
				_labelWhiteColor = _colorLibrary.GetAssociatedColor("dailyRewardLabelCompleted");
				_labelBlackColor = _colorLibrary.GetAssociatedColor("dailyRewardLabelCollect");
				
				_amountFrameBlueColor = _colorLibrary.GetAssociatedColor("dailyRewardAmountCompleted");
				_amountFramePurpleColor = _colorLibrary.GetAssociatedColor("dailyRewardAmountCollect");

				_isStaticInitialized = true;
			}

			// Both start true, so a static template with no user quest is always drawn as claimed.
			bool isCompleted = true;
			bool isClaimed = true;

			if (_quest != null)
			{
				// it's user quest
				SetInfo(_quest.Template);
				isCompleted = _quest.Data.is_completed;
				isClaimed = _quest.Data.is_claimed;
			}
			else
			{
				// it's a static quest
				SetInfo(_questStatic);
			}
			
			
			
			if (isCompleted && isClaimed)
			{
				frame.color = _frameGreenColor;
				dayLabel.color = _labelWhiteColor;
			}
			else if (isCompleted)
			{
				frame.color = _frameYellowColor;
				dayLabel.color = _labelBlackColor;
			}
			else
			{
				frame.color = _frameGreyColor;
				dayLabel.color = _labelBlackColor;
			}
		}

		private void SetInfo(QuestStaticModel template)
		{
			dayLabel.text = Language.Get(template.id, "QUESTS");
			// Both reward arrays must hold at least one entry, since the first one is read without
			// a check.
			string resource = template.reward_resource[0];
			// An empty or "none" resource uses the purple amount frame; any real resource uses the
			// blue one.
			if (string.IsNullOrEmpty(resource) || resource == "none")
			{
				amountFrame.color = _amountFramePurpleColor;
			}
			else
			{
				amountFrame.color = _amountFrameBlueColor;
			}
			int amount = template.reward_amount[0];
			amountLabel.text = "+" + amount.ToDotSeparated();
			icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(template.icon);
		}
		
		public void Hide()
		{
			gameObject.SetActive(false);
		}
		
		private void OnDisable()
		{
			_isProcessing = false;
		}

		public void SetProcessed()
		{
			_isProcessing = false;
		}
	}
}
