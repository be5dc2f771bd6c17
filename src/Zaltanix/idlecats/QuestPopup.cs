/*
 * Shows the current quest from the DEFAULT_QUEST group and lets the player claim its reward. The
 * view covers the quest's name, its description with the goal value, its position in the group,
 * two progress bars and the reward. On open, Refresh reads the current quest and its local
 * progress from the game model and picks the reward display and type. RefreshProgress then runs
 * every frame from Update to move the progress bar. It switches once from the in-progress look to
 * the completed look. Claiming locks the main menu's gem or money counter and calls the quests
 * system. On success, local rewards are applied, an effect is spawned, the next quest is set and
 * the popup hides. On failure, or on hiding mid-claim, the counter is unlocked.
 */
using System;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Controllers.Scenes;
using Zaltanix.Core.Game.Managers.Pools;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.Logger;
using Zaltanix.Frameworks.Quests.Warehouses;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.quests;
using zaltanix.ui;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;
using MenuProvider = zaltanix.ui.MenuProvider;

namespace zaltanix.idlecats
{
	public class QuestPopup : IdleCatsBasicPopup
	{
		[Inject]
		private QuestsGroupsWarehouse _questsGroupsWarehouse;
		
		[Inject]
		private QuestsSystem _questsSystem;
		
		[Inject]
		private ColorLibrary _colorLibrary;
		
		[Inject]
		private GameController _gameController;
		
		[Inject]
		private IAssetProvider _assetProvider;
		
		[Inject]
		private MenuProvider _menuProvider;
		
		[Inject(Id = "localplayer")]
		private UserModel _userModel;
		
		[Inject]
		private MusicSystem _musicSystem;

		public TextMeshProUGUI title;
		
		public Image topFrame;
		
		public Image questIcon;
		public TextMeshProUGUI questNameLabel;
		public TextMeshProUGUI questDescriptionLabel;
		
		public Slider highestQuestProgressBar;
		public Slider questProgressBar;
		
		public Image rewardIcon;
		public TextMeshProUGUI rewardLabel;
		
		public BasicButton claimButton;
		public BasicButton disabledClaimButton;
		
		public TextMeshProUGUI requiresOnlineLabel;
		
		public TextMeshProUGUI questCountLabel;

		/// <summary>
		/// The colors are static. They are read from the color library on the first open and shared
		/// by every instance afterwards.
		/// </summary>
		private static Color _topFrameCompletedColor;
		private static Color _topFrameInProgressColor;
		private static bool _isStaticInitialized;

		private QuestGroup _questGroup;
		private Quest _quest;
		private LocalQuestModel _localQuest;

		/// <summary>
		/// Blocks a second claim while one is in flight. It also tells OnOutAnimationStart that a
		/// claim is pending.
		/// </summary>
		private bool _isClaiming;

		/// <summary>
		/// Holds the progress fraction last applied. Once it reaches 1, RefreshProgress stops
		/// changing the title, icon, buttons and online label.
		/// </summary>
		private float _lastProgressPercentage = 0;

		private MainMenu _mainMenu;

		/// <summary>
		/// Set by Refresh. It decides which main menu counter is locked when claiming and unlocked
		/// afterwards.
		/// </summary>
		private eRewardType _rewardType;
		
		public void OnInAnimationStart()
		{
			if (!_isStaticInitialized)
			{
				_topFrameCompletedColor = _colorLibrary.GetAssociatedColor("questTopFrameCompleted");
				_topFrameInProgressColor = _colorLibrary.GetAssociatedColor("questTopFrameInProgress");
				_isStaticInitialized = true;
			}

			_isClaiming = false;
			// Reset on every open, so the first RefreshProgress always sets the title and buttons.
			_lastProgressPercentage = 0;
			_mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
			
			_questGroup = _questsGroupsWarehouse.Find("DEFAULT_QUEST");
			
			// Refresh must run first, because RefreshProgress reads the _quest and _localQuest
			// that it assigns.
			Refresh();
			RefreshProgress();
		}

		public void OnOutAnimationStart()
		{
			if (_isClaiming)
			{
				// If the quest is being claimed and the popup is hidden,
				// sadly the callback won't be called ever, 
				// so we need to unlock the resources here
				UnlockResources();
				_isClaiming = false;
			}

			// With the main menu cleared, UnlockResources returns early and OnClaimedOk skips the
			// quest button refresh.
			_mainMenu = null;
		}

		private void Update()
		{
			// Update does nothing until Refresh has assigned a local quest.
			if (_localQuest == null)
			{
				return;
			}

			RefreshProgress();
		}

		private void RefreshProgress()
		{
			QuestStaticModel questStatic = _quest.Template;
			double progressGoalValue = questStatic.local_goal_values[0];
			// Progress is the current value over the first goal value. For example, 30 of 120
			// gives 0.25.
			float percentageProgress = (float)(_localQuest.progressValue / progressGoalValue);
			questProgressBar.value = percentageProgress;

			if (_lastProgressPercentage < 1) // Cheapest way to stop updating the quest popup after is completed or after user has claimed
			{
				if (_userModel.isOffline)
				{
					requiresOnlineLabel.gameObject.SetActive(true);
				}
				else
				{
					requiresOnlineLabel.gameObject.SetActive(false);
				}
			
				// The completed look is applied only on the frame the fraction first reaches 1.
				// The fraction is then stored, so the block does not run again while the popup
				// stays open. The claim button is chosen once, from the online state at that
				// moment.
				if (percentageProgress >= 1 && _lastProgressPercentage < 1)
				{
					title.text = Language.Get("UI_QUEST_POPUP_TITLE_COMPLETED", "UI");
					topFrame.color = _topFrameCompletedColor;
					questIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_completed_mission");
					if (_userModel.isOffline)
					{
						claimButton.gameObject.SetActive(false);
						disabledClaimButton.gameObject.SetActive(true);
					}
					else
					{
						claimButton.gameObject.SetActive(true);
						disabledClaimButton.gameObject.SetActive(false);
					}
				}
				else
				{
					// Any fraction below 1 shows the in-progress look with claiming disabled.
					title.text = Language.Get("UI_QUEST_POPUP_TITLE_IN_PROGRESS", "UI");
					topFrame.color = _topFrameInProgressColor;
					questIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_new_mission");
					claimButton.gameObject.SetActive(false);
					disabledClaimButton.gameObject.SetActive(true);
				}

				_lastProgressPercentage = percentageProgress;
			}
			
		}
		
		private void Refresh()
		{
			GameModel gameModel = _gameController.model;
			_localQuest = gameModel.currentLocalQuest;
			_quest = gameModel.currentQuest;
			
			// The quest's position in the group's id list is shown 1-based. For example, index 2
			// of 10 shows "3/10". An id not in the list gives index -1 and shows "0/10".
			int questIndex = Array.IndexOf(_questGroup.Template.quests, _quest.Template.id);
			questCountLabel.text = (questIndex + 1) + "/" + _questGroup.Template.quests.Length;


			QuestStaticModel questStatic = _quest.Template;
			double progressGoalValue = questStatic.local_goal_values[0];
			// The second bar uses the highest progress ever reached, against the same goal.
			float percentageProgress = (float)(_localQuest.highestProgressValue / progressGoalValue);
			highestQuestProgressBar.value = percentageProgress;

			questNameLabel.text = Language.Get(questStatic.id, "QUESTS");
			questDescriptionLabel.text = string.Format(Language.Get(questStatic.id + "_DESC", "QUESTS"), GetDescriptionValue());

			bool hasGemsReward = false;
			
			// Only the first server reward entry is checked. Any resource other than "none" is
			// shown with the gem icon and treated as a gem reward.
			if (questStatic.reward_resource.Length > 0)
			{
				var rewardResourceType = questStatic.reward_resource[0];
				if (rewardResourceType != "none")
				{
					hasGemsReward = true;
					int rewardAmount = questStatic.reward_amount[0];
					
					rewardIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_gem");
					rewardLabel.text = rewardAmount.ToDotSeparated("N0");
					_rewardType = eRewardType.GEMS;
				}
			}
			
			// Without a gem reward, the local reward applies. "gold" is shown as gold, and any
			// other resource is shown as infinity seeds.
			if (!hasGemsReward)
			{
				string rewardResourceType = questStatic.local_reward_resource;
				double rewardAmount = questStatic.local_reward_amount;

				if (rewardResourceType == "gold")
				{
					rewardIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_gold");
					var suf = "";
					var amount = ExtensionsUtil.ToLongNoDecimalsUnit(rewardAmount, out suf);
					if (!string.IsNullOrEmpty(suf))
					{
						amount += " " + suf;
					}
					
					rewardLabel.text = amount;
					_rewardType = eRewardType.GOLD;
				}
				else
				{
					rewardIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_infinity_seed");
					rewardLabel.text = rewardAmount.ToDotSeparated("N0");
					_rewardType = eRewardType.INFINITY_SEEDS;
				}
			}
		}

		public void OnClaimButtonClick()
		{
			if (_isClaiming)
			{
				return;
			}

			_isClaiming = true;
			// An infinity seed reward locks no counter.
			if (_rewardType == eRewardType.GEMS)
			{
				_mainMenu.LockGems();
			}
			else if (_rewardType == eRewardType.GOLD)
			{
				_mainMenu.LockMoney();
			}
			// Exactly one of OnClaimedOk or OnClaimedFail ends the claim.
			_questsSystem.Claim(_questGroup, _quest, OnClaimedOk, OnClaimedFail);
		}

		private void OnClaimedOk(CallQuestsClaim call)
		{
			_isClaiming = false;

			// Repeats Refresh's reward decision on the same template, so this branch matches
			// _rewardType. For gems only the flying effect is spawned here; the gem amount is not
			// added to the model.
			bool hasGemsReward = false;
			QuestStaticModel questStatic = _quest.Template;
			if (questStatic.reward_resource.Length > 0)
			{
				var rewardResourceType = questStatic.reward_resource[0];
				if (rewardResourceType != "none")
				{
					hasGemsReward = true;
					
					FlyingResourceWidget flyingGems = WidgetPool.instance.getObject("FlyingGemsWidget", true).GetComponent<FlyingResourceWidget>();
					flyingGems.Init(transform.position);
				}
			}

			if (!hasGemsReward)
			{
				string rewardResourceType = questStatic.local_reward_resource;
				double rewardAmount = questStatic.local_reward_amount;

				GameModel gameModel = _gameController.model;

				if (rewardResourceType == "gold")
				{
					// Local gold and seed rewards are added directly to the game model.
					gameModel.currentMoney += rewardAmount;
					
					FlyingResourceWidget flyingGold = WidgetPool.instance.getObject("FlyingGoldWidget", true).GetComponent<FlyingResourceWidget>();
					flyingGold.Init(transform.position);
				}
				else
				{
					gameModel.infinitySeeds += rewardAmount;
					
					var flyingInfinityObject = WidgetPool.instance.getObject("FX_SpawnInfinity", true);
					var flyingInfinity = flyingInfinityObject.GetComponent<UIPooledParticle>();
					flyingInfinity.transform.position = transform.position;
					flyingInfinity.effect.Play();

					_musicSystem.PlayUISound("ui_win_resource");
				}
			}

			_gameController.SetNewQuest();
			_localQuest = _gameController.model.currentLocalQuest;

			// The main menu is null if the popup started hiding before this callback ran.
			if (_mainMenu != null)
			{
				_mainMenu.RefreshNewQuestButton();
			}
			
			Hide();
		}

		/// <summary>
		/// The popup stays open after a failure, so the player can claim again.
		/// </summary>
		private void OnClaimedFail(CallQuestsClaim call)
		{
			_isClaiming = false;
			UnlockResources();
		}

		private void UnlockResources()
		{
			if (_mainMenu == null)
			{
				return;
			}

			if (_rewardType == eRewardType.GEMS)
			{
				_mainMenu.UnlockGems();
			}
			else if (_rewardType == eRewardType.GOLD)
			{
				_mainMenu.UnlockMoney();
			}
		}

		/// <summary>
		/// Builds the goal text for the description. Most types use the long unit format with its
		/// suffix, and transport capacity uses the dotted N0 format. The two evolution types use
		/// the goal as the number in a FRUIT_0_ or FRUIT_1_ name key, lowercased. Any other type
		/// gives an empty string.
		/// </summary>
		private string GetDescriptionValue()
		{
			QuestStaticModel questStatic = _quest.Template;
			double progressGoalValue = questStatic.local_goal_values[0];

			switch (_localQuest.type)
			{
				case LocalQuestModel.eType.FARM_PLANTS:
				case LocalQuestModel.eType.RESEARCH_AMOUNT:
				case LocalQuestModel.eType.MONEY_SECOND:
				case LocalQuestModel.eType.BIRD_CATCH_1:
				case LocalQuestModel.eType.FARM_TIER:
				case LocalQuestModel.eType.EPIC_AMOUNT:
				case LocalQuestModel.eType.LIFETIME_MONEY:
				case LocalQuestModel.eType.UNLOCK_BANANA_FARM:
				case LocalQuestModel.eType.CASH_MONEY:
				case LocalQuestModel.eType.INFINITY_SEEDS:
					var suf = "";
					var goalText = ExtensionsUtil.ToLongNoDecimalsUnit(progressGoalValue, out suf);
					if (!string.IsNullOrEmpty(suf))
					{
						goalText += " " + suf;
					}

					return goalText;
				case LocalQuestModel.eType.TRANSPORT_CAPACITY:
					return progressGoalValue.ToDotSeparated("N0");
				case LocalQuestModel.eType.TOMATO_EVOLUTION:
					return Language.Get("FRUIT_0_" + (int)progressGoalValue, "FRUITS").ToLower();
				case LocalQuestModel.eType.BANANA_EVOLUTION:
					return Language.Get("FRUIT_1_" + (int)progressGoalValue, "FRUITS").ToLower();
			}

			return string.Empty;
		}
		
		public enum eRewardType
		{
			GOLD,
			GEMS,
			INFINITY_SEEDS
		}
		
	}
}
