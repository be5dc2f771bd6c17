/*
 * Drives one row of a scrolling challenge list: it shows a quest's name, tier emblem, one fruit
 * goal per pair of goal values and its reward, then lets the player claim the reward once the game
 * model marks the quest as the current local challenge of its group. The owner calls
 * SetQuestGroup, SetQuestModel and optionally SetClaimCallback before Show, because Show and
 * Refresh read those values at once. A claim locks the matching main menu counter, asks the quests
 * system to claim, and on success grants the reward, starts the flying or particle effect, asks
 * the game controller for a new challenge and runs the callback. The counter is unlocked again on
 * failure, or in OnDisable if the claim is still pending; after a gem or gold success, the flying
 * resource widget unlocks it when it lands.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Core.Game.Utils;
using zaltanix.ui;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.quests;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats
{
	public class ChallengeWidget : MonoBehaviour, IEnhancedScrollerCellView
	{
		/// <summary>
		/// NONE means the visuals have not been applied yet, so the next RefreshProgress call
		/// always sets the frame colour and the buttons.
		/// </summary>
		public enum eButtonState : int
		{
			NONE = 0,
			IN_PROGRESS = 1,
			COMPLETED = 2
		}

		/// <summary>
		/// Only GOLD and GEMS lead to a counter being locked and unlocked; INFINITY_SEEDS locks
		/// nothing.
		/// </summary>
		public enum eRewardType : int
		{
			GOLD = 0,
			GEMS = 1,
			INFINITY_SEEDS = 2
		}

		public delegate void OnClaimChallenge();

		public TextMeshProUGUI nameLabel;
		public TextMeshProUGUI descriptionLabel;
		public Image rankIcon;
		public ChallengeFruitWidget[] challengeFruitWidgets;
		public Image rewardFrame;
		public Image rewardIcon;
		public TextMeshProUGUI rewardLabel;
		public BasicButton claimButton;
		public BasicButton disabledClaimButton;
		
		[Inject] 
		private ColorLibrary _colorLibrary;
		
		[Inject] 
		private IAssetProvider _assetProvider;
		
		[Inject] 
		private MenuProvider _menuProvider;
		
		[Inject] 
		private QuestsSystem _questsSystem;
		
		[Inject] 
		private GameController _gameController;

		[Inject] 
		private GameStaticModel _gameStaticModel;

		[Inject]
		private FarmSystem _farmSystem;
		
		[Inject]
		private UserController _userController;
		
		[Inject]
		private MusicSystem _musicSystem;

		/// <summary>
		/// Shared by all instances and read from the colour library on the first Show, which needs
		/// injection to have run by then.
		/// </summary>
		private static Color _rewardFrameInProgressColor;
		private static Color _rewardFrameCompletedColor;
		private static bool _isStaticInitialized = false;
		
		private eRewardType _rewardType;
		/// <summary>
		/// Set while a claim request is pending; it blocks a second claim and tells OnDisable that
		/// a locked counter still has to be released.
		/// </summary>
		private bool _isClaiming = false;

		private MainMenu _mainMenu;

		private eButtonState _buttonState;

		private ChallengeWidget.OnClaimChallenge _claimCallback;
		
		/// <summary>
		/// The setter discards any value, so every instance keeps the fixed identifier "CHALLENGE".
		/// </summary>
		public string cellIdentifier
		{
			get
			{
				return "CHALLENGE";
			}

			set {}
		}
		
		public int cellIndex { get; set; }
		public int dataIndex { get; set; }
		public bool active { get; set; }
		public bool isInjected { get; set; }
		
		public QuestGroup questGroup { get; private set; }
		public QuestStaticModel questStaticModel { get; private set; }
		public Quest questModel { get; private set; }

		public void SetQuestGroup(QuestGroup newQuestGroup)
		{
			questGroup = newQuestGroup;
		}
		
		public void SetQuestModel(Quest newQuestModel)
		{
			questModel = newQuestModel;
			// The static template is cached here, so a quest model must be set before Show or
			// Refresh read it.
			questStaticModel = questModel.Template;
		}

		public void SetClaimCallback(ChallengeWidget.OnClaimChallenge newClaimCallback)
		{
			_claimCallback = newClaimCallback;
		}

		public void Show()
		{
			gameObject.SetActive(true);

			if (!_isStaticInitialized)
			{
				_isStaticInitialized = true;
				_rewardFrameInProgressColor = _colorLibrary.GetAssociatedColor("challengeWidgetRewardFrameInProgress");
				_rewardFrameCompletedColor = _colorLibrary.GetAssociatedColor("challengeWidgetRewardFrameCompleted");
			}
			
			_isClaiming = false;

			// Kept so the counter locked at claim time can be unlocked later; OnDisable clears it
			// again.
			_mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");

			Refresh();
		}
		
		private void RefreshReward()
		{
			bool isGlobalReward = false;
			// A first global resource other than "none" takes priority, and the local reward is
			// shown only when there is none.
			if (questStaticModel.reward_resource.Length > 0)
			{
				string resource = questStaticModel.reward_resource[0];
				if (resource != "none")
				{
					isGlobalReward = true;
					int resourceAmount = questStaticModel.reward_amount[0];
					if (resource == "gems")
					{
						rewardIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_gem");
					}
					else if (resource == "ancient_seeds")
					{
						rewardIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_ancient_seed");
					}
					rewardLabel.text = resourceAmount.ToDotSeparated();
					// Both gems and ancient seeds are recorded as GEMS, so claiming either one
					// locks the gems counter.
					_rewardType = eRewardType.GEMS;
				}
			}

			if (!isGlobalReward)
			{
				string resource = questStaticModel.local_reward_resource;
				double resourceAmount = questStaticModel.local_reward_amount;
				if (resource == "gold")
				{
					rewardIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_gold");
					// The unit comes back separately and gets a space in front of it only when it
					// is not empty.
					var rewardText = resourceAmount.ToLongNoDecimalsUnit(out string unit);
					if (!string.IsNullOrEmpty(unit))
						rewardText += " " + unit;
					rewardLabel.text = rewardText;
					_rewardType = eRewardType.GOLD;
				}
				else
				{
					rewardIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_infinity_seed");
					rewardLabel.text = resourceAmount.ToDotSeparated();
					_rewardType = eRewardType.INFINITY_SEEDS;
				}
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		private void OnDisable()
		{
			// Runs before the references are cleared, because UnlockResources needs _mainMenu to
			// still be set.
			if (_isClaiming)
			{
				UnlockResources();
				_isClaiming = false;
			}
			
			questGroup = null;
			questModel = null;
			questStaticModel = null;
			_mainMenu = null;
			_claimCallback = null;
		}

		public void Refresh()
		{
			//remove last number
			//ex: CHALLENGE_0_1 -> CHALLENGE_0_
			string challengeName = string.Empty;
			// A name like "CHALLENGE_3_4" loses its last part and gets "1" appended, giving the
			// key "CHALLENGE_3_1", so all steps of a group share the name of step 1.
			var split = questStaticModel.id.Split('_');
			for (int i = 0; i < split.Length - 1; i++)
			{
				challengeName = challengeName + split[i] + "_";
			}
			
			challengeName += "1";
			nameLabel.text = Language.Get(challengeName, "CHALLENGES");
			descriptionLabel.text = Language.Get("CHALLENGE_0_1_DESC", "CHALLENGES");

			rankIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>($"icon_emblem_{questStaticModel.group_tier}");

			//hide no used fruits
			for (int i = questStaticModel.local_goal_values.Length / 2; i < challengeFruitWidgets.Length; i++)
			{
				ChallengeFruitWidget challengeFruitWidget = challengeFruitWidgets[i];
				challengeFruitWidget.Hide();
			}
			
			RefreshReward();

			// Resetting to NONE makes RefreshProgress apply the button and frame visuals again; it
			// has to run before the fruit loop, which reads whether the state became COMPLETED.
			_buttonState = eButtonState.NONE;
			RefreshProgress();
			
			
			//show fruits in use
			for (int i = 0; i < questStaticModel.local_goal_values.Length; i += 2)
			{
				// The pair index is used both as the widget slot and as the farm type index.
				int challengeWidgetIndex = i / 2;
				ChallengeFruitWidget challengeFruitWidget = challengeFruitWidgets[challengeWidgetIndex];
				int fruitLevel = (int) questStaticModel.local_goal_values[i];
				double fruitGrowAmount = questStaticModel.local_goal_values[i + 1];

				FarmStaticModel farmStatic = _gameStaticModel.GetFarmByTypeIndex(challengeWidgetIndex);
				string iconName = farmStatic.icon + "_evolution_" + fruitLevel;
				challengeFruitWidget.icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(iconName);

				string fruitName = "FRUIT_" + challengeWidgetIndex + "_" + fruitLevel;

				challengeFruitWidget.nameLabel.text = Language.Get(fruitName, "FRUITS");
				challengeFruitWidget.plantsLabel.text = fruitGrowAmount.ToDotSeparated();
				challengeFruitWidget.Show();

				// A completed challenge shows every fruit as enabled and full, whatever the farm's
				// current state.
				if (_buttonState == eButtonState.COMPLETED)
				{
					challengeFruitWidget.SetAsEnabled();
					challengeFruitWidget.progressBar.value = 1;
					continue;
				}

				FarmModel farmModel = _farmSystem.GetModel(challengeWidgetIndex);
				// A fruit counts only while its farm is at exactly the goal level; at any other
				// level, or when there is no farm model, it is shown disabled with no progress.
				if (farmModel != null && farmModel.dynamicModel.level == fruitLevel)
				{
					challengeFruitWidget.SetAsEnabled();
					// For example, 150 plants against a goal of 300 gives 0.5.
					double percentage = farmModel.dynamicModel.plants / fruitGrowAmount;
					challengeFruitWidget.progressBar.value = (float)percentage;
				}
				else
				{
					challengeFruitWidget.SetAsDisabled();
					challengeFruitWidget.progressBar.value = 0;
				}
			}
		}

		public void RefreshProgress()
		{
			// COMPLETED holds until Refresh resets the state, so the claim button stays visible
			// without checking again.
			if (_buttonState == eButtonState.COMPLETED)
				return;
			
			var currentLocalChallenges = _gameController.model.currentLocalChallenges;
			// The quest is complete when the game model's current local challenge for its group
			// has this quest's id.
			if (currentLocalChallenges.ContainsKey(questStaticModel.group_id) && 
			    currentLocalChallenges[questStaticModel.group_id].id == questModel.Id)
			{
				if (_buttonState != eButtonState.COMPLETED)
				{
					_buttonState = eButtonState.COMPLETED;

					rewardFrame.color = _rewardFrameCompletedColor;
					claimButton.gameObject.SetActive(true);
					disabledClaimButton.gameObject.SetActive(false);

					BasicRefreshProgress();
				}
			}
			else
			{
				// Colours and buttons are switched only when the state changes, but fruit progress
				// is updated on every call.
				if (_buttonState != eButtonState.IN_PROGRESS)
				{
					_buttonState = eButtonState.IN_PROGRESS;

					rewardFrame.color = _rewardFrameInProgressColor;
					claimButton.gameObject.SetActive(false);
					disabledClaimButton.gameObject.SetActive(true);
				}
				
				BasicRefreshProgress();
			}
		}

		private void BasicRefreshProgress()
		{
			for (int i = 0; i < questStaticModel.local_goal_values.Length; i += 2)
			{
				int challengeWidgetIndex = i / 2;
				ChallengeFruitWidget challengeFruitWidget = challengeFruitWidgets[challengeWidgetIndex];
				// Only fruits whose farm matched the goal level keep updating; disabled ones keep
				// the value Refresh gave them.
				if (challengeFruitWidget.isShownAsEnabled)
				{
					double fruitGrowAmount = questStaticModel.local_goal_values[i + 1];
					FarmModel farmModel = _farmSystem.GetModel(challengeWidgetIndex);
					double percentage = farmModel.dynamicModel.plants / fruitGrowAmount;
					challengeFruitWidget.progressBar.value = (float)percentage;
				}
			}
		}

		public void OnClaimButtonClick()
		{
			// Blocks repeat taps while a request is pending.
			if (_isClaiming)
				return;
			
			_isClaiming = true;

			if (_rewardType == eRewardType.GEMS)
			{
				_mainMenu.LockGems();
			}
			else if (_rewardType == eRewardType.GOLD)
			{
				_mainMenu.LockMoney();
			}

			// The quest and the menu are passed on because OnDisable drops them, which may happen
			// before the answer comes.
			QuestStaticModel claimedQuestStaticModel = questStaticModel;
			MainMenu mainMenu = _mainMenu;
			_questsSystem.Claim(questGroup, questModel, call => OnClaimedOk(call, claimedQuestStaticModel, mainMenu), OnClaimedFail);
		}

		/// <summary>
		/// Uses the quest and menu passed in by the claim, not the fields, which may have been
		/// cleared by then.
		/// </summary>
		private void OnClaimedOk(CallQuestsClaim call, QuestStaticModel questStaticModel, MainMenu mainMenu)
		{
			_isClaiming = false;
			// Removing the group's entry means RefreshProgress no longer finds this quest as
			// complete.
			_gameController.model.currentLocalChallenges.Remove(questStaticModel.group_id);

			bool isGlobalReward = false;
			if (questStaticModel.reward_resource.Length > 0)
			{
				string resource = questStaticModel.reward_resource[0];
				if (resource == "gems")
				{
					isGlobalReward = true;
					// The flying gems widget unlocks the gems counter when it lands, releasing the
					// lock taken at claim time.
					FlyingResourceWidget flyingResource = WidgetPool.instance.getObject("FlyingGemsWidget").GetComponent<FlyingResourceWidget>();
					flyingResource.Init(transform.position);
				}
				else if (resource == "ancient_seeds")
				{
					isGlobalReward = true;
					// The user amount already includes the reward, so the amount before
					// the reward is passed as the starting value for the animation.
					int resourceAmount = questStaticModel.reward_amount[0];					
					int currentResource = _userController.GetResourceAmount("ancient_seeds");
					// For example, a reward of 5 with 25 now held starts the animation from 20.
					currentResource -= resourceAmount;
					_gameController.ShowArcaneLoading(resourceAmount, currentResource);
				}
			}

			if (!isGlobalReward)
			{
				string resource = questStaticModel.local_reward_resource;
				double resourceAmount = questStaticModel.local_reward_amount;
				GameModel gameModel = _gameController.model;
				if (resource == "gold")
				{
					// Gold is added to the local game model here; the flying gold widget unlocks
					// the money counter when it arrives.
					gameModel.currentMoney += resourceAmount;
					FlyingResourceWidget flyingResource = WidgetPool.instance.getObject("FlyingGoldWidget").GetComponent<FlyingResourceWidget>();
					flyingResource.Init(transform.position);
				}
				else
				{
					gameModel.infinitySeeds += resourceAmount;
					UIPooledParticle fx = WidgetPool.instance.getObject("FX_SpawnInfinity").GetComponent<UIPooledParticle>();
					fx.transform.position = transform.position;
					fx.effect.Play();
					_musicSystem.PlayUISound("ui_win_resource");
				}
			}

			_gameController.SetNewChallenge();
			mainMenu.RefreshNewQuestButton();
			
			// If OnDisable ran while the request was pending, the callback has already been
			// cleared and is skipped.
			if (_claimCallback != null)
			{
				_claimCallback();
			}
		}

		private void OnClaimedFail(CallQuestsClaim call)
		{
			_isClaiming = false;
			UnlockResources();
		}
		
		private void UnlockResources()
		{
			// Returns early before Show or after OnDisable, when there is no menu to unlock.
			if (_mainMenu == null)
				return;
			
			if (_rewardType == eRewardType.GEMS)
			{
				_mainMenu.UnlockGems();
			}
			else if (_rewardType == eRewardType.GOLD)
			{
				_mainMenu.UnlockMoney();
			}
		}

		public void RefreshCellView()
		{
		}
	}
}
