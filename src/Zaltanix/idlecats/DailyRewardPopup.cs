/*
 * Shows the daily-reward calendar and lets the player claim today's reward. On open it loads the
 * live daily quest group and fills one widget per configured quest. The group's first quest is
 * treated as today's, and its text, amount and icon are shown. Claiming goes through the quest
 * system asynchronously; the claiming flag blocks repeat taps until the success or failure
 * callback resets it. Success plays a different effect for item gachas, other gachas and gems.
 * Failure unlocks the gem counter that was locked at claim time and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Zenject;
using zaltanix.ui;
using zaltanix.coreserver.calls.quests;
using zaltanix.coreserver.calls.gachas;

using System;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Frameworks.Quests.Warehouses;
using zaltanix.coreserver.gachas;

namespace zaltanix.idlecats
{
	public class DailyRewardPopup : IdleCatsBasicPopup
	{
		public DailyRewardWidget[] rewardWidgets;
		public Image rewardIcon;
		public TextMeshProUGUI dayLabel;
		public TextMeshProUGUI gemsLabel;	
		public TextMeshProUGUI typeLabel;	
		public TextMeshProUGUI nameLabel;
		[Inject] QuestsGroupsWarehouse _questsGroupsWarehouse;	
		[Inject] QuestsSystem _questsSystem;
		[Inject] MenuProvider _menuProvider;
		[Inject] MusicSystem _musicSystem;	
		[Inject] GameStaticModel _gameStaticModel;
		[Inject] IAssetProvider _assetProvider;
		[Inject] GameController _gameController;
		[Inject] FarmSystem _farmSystem;

		public const string dailyRewardsID = "DAILY_QUEST";
		
		QuestGroup _dailyRewardsGroup;
		Quest _questToClaim;
		/// <summary>
		/// True while a claim request is in flight; it is reset on open and in both claim
		/// callbacks.
		/// </summary>
		bool claiming;

		public void OnInAnimationStart()
		{
			claiming = false;
			_dailyRewardsGroup = _questsGroupsWarehouse.Find(dailyRewardsID);
			Refresh();
		}

		void Refresh()
		{
			
			QuestGroupStaticModel questGroupStaticModel = _gameStaticModel.GetQuestGroup(dailyRewardsID);

			// Widgets follow the static quest order. A static quest with no live match gets a null
			// quest, and static quests beyond the widget count are skipped.
			for (int i = 0; i < questGroupStaticModel.quests.Length; i++)
			{
				// Cargado desde GameStaticModel
                string questId = questGroupStaticModel.quests[i];
                QuestStaticModel questStaticModel = _gameStaticModel.GetQuest(questId);

				Quest questData = null;

				for (int l = 0; l < _dailyRewardsGroup.Data.quests.Length; l++)
				{
					var id = _dailyRewardsGroup.Data.quests[l];

					var quest = _dailyRewardsGroup.Quests[id];
					
					if (quest.Template.id.Equals(questId)) 
					{
						questData = quest;
						// Only the group's first quest may show as completed; every later match is
						// forced to not completed.
						if(l!=0)
						{
							questData.IsCompleted = false;
						}
						break;
					}
				}

				if (i < rewardWidgets.Length)
				{
					DailyRewardWidget rewardWidget = rewardWidgets[i];
					rewardWidget.SetQuest(questData);
					rewardWidget.SetStaticQuest(questStaticModel);
					rewardWidget.Show();
				}
			}

			RefreshTodayQuest();
		}

		void RefreshTodayQuest()
		{
			var questId = _dailyRewardsGroup.Data.quests[0];			
			Quest quest = _dailyRewardsGroup.Quests[questId];
			_questToClaim = quest;
			QuestStaticModel questStaticModel = quest.Template;			
			dayLabel.text = Language.Get(questStaticModel.id, "QUESTS");
			
            // Only the first reward slot is displayed.
            string resource = questStaticModel.reward_resource[0];
			
			// A missing or "none" resource shows the name and type labels, formatted with the
			// first reward amount. Any other resource shows that text in the gems label instead.
			if(string.IsNullOrEmpty(resource)|| resource == "none")
			{
				gemsLabel.gameObject.SetActive(false);	
				
				nameLabel.gameObject.SetActive(true);
				
				nameLabel.text = string.Format(Language.Get(questStaticModel.id + "_DESC", "QUESTS"), questStaticModel.reward_amount[0]);
				typeLabel.text = string.Format(Language.Get(questStaticModel.id + "_TYPE", "QUESTS"), questStaticModel.reward_amount[0]);
			}else
			{
				nameLabel.gameObject.SetActive(false);
				gemsLabel.gameObject.SetActive(true);	
				gemsLabel.text = string.Format(Language.Get(questStaticModel.id + "_DESC", "QUESTS"), questStaticModel.reward_amount[0]);
			}
			
			rewardIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>(questStaticModel.icon);
		}

		public void OnOutAnimationStart()
		{

		}

		public void OnClaimQuestClick()
		{
			if (claiming == true)
				return;
			
			claiming = true;
            string resource = _questToClaim.Template.reward_resource[0];
			// Locks the main menu gem counter for gem rewards; OnClaimedFail unlocks it.
			if(resource == "gems")
			{
				MainMenu mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
				mainMenu.LockGems();
			}
			_questsSystem.Claim(_dailyRewardsGroup, _questToClaim, OnClaimedOk, OnClaimedFail);
		}
		
		void OnClaimedOk(CallQuestsClaim call) 
		{
            string resource = _questToClaim.Template.reward_resource[0];
			// A gacha reward takes precedence over the quest's resource, and only its first prize
			// is inspected.
			if (call.questGachaReward != null && call.questGachaReward.gacha != null && call.questGachaReward.gacha.Count > 0 ) 
			{
				GachaPrizesModel model = call.questGachaReward.gacha[0];
				
				if (model.Type == GachaType.ITEMS)
				{
					MainMenu mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
					mainMenu.RefreshBoosterInventoryNotificationIcon();
					
					FlyingResourceWidget booster = WidgetPool.instance.getObject("FlyingBoosterWidget", true).GetComponent<FlyingResourceWidget>();
					booster.Init(transform.position);
					Hide();
				}
				else
				{
					// A non-item gacha is treated as a research. The prize's json is used as a
					// research template id, and that research type is reapplied to every farm.
					_gameController.RefreshPremiumResearches();
					
					ResearchModel researchModel = _gameController.model.GetResearchByTemplateId(model.json);
					RefreshResearches(researchModel);
					
					Hide();

					var fx = WidgetPool.instance.getObject("FX_SpawnEpic", true).GetComponent<UIPooledParticle>();
					fx.transform.position = transform.position;
					fx.effect.Play();
					_musicSystem.PlayUISound("ui_win_resource");
				}
			}
			else if (resource == "gems")
			{
				FlyingResourceWidget flyingResource = WidgetPool.instance.getObject("FlyingGemsWidget", true).GetComponent<FlyingResourceWidget>();
				flyingResource.Init(transform.position);
				Hide();
			}
			claiming = false;
		}

        private void OnClaimedFail(CallQuestsClaim call) 
		{
			claiming = false;
			MainMenu mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
			mainMenu.UnlockGems();
			Hide();
		}
		
		public override void OnPopupBackgroundClick() {}

		/// <summary>
		/// The back button never closes this popup; it opens the quit prompt, and background clicks
		/// are ignored.
		/// </summary>
		public override void OnNativeBackButtonClick() 
		{
			NativeBackButtonController.ShowQuitAlert();
			
		}
		private void RefreshResearches(ResearchModel researchModel)
        {
            if (researchModel == null)
                return;

            ResearchStaticModel.eResearchType researchType = researchModel.type;

            for (int i = 0; i < _farmSystem.modelManager.models.Count; i++)
            {
                FarmModel farmModel = _farmSystem.modelManager.models[i];
				_farmSystem.RefreshResearch(farmModel, researchType);
            }
        }
	}
}
