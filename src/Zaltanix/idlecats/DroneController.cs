/*
 * Runs one pooled drone: DroneSystem spawns it with Show and reclaims it with Hide, and a tap runs
 * OnDroneClick, which plays the Die trigger, records quest and badge progress and rolls a prize.
 * Black drones pay cash through a gift widget, while gold drones open a video popup offering
 * either cash or gems, and the gem amount comes from a server call. Each prize appears after a
 * one-second coroutine. isProcessing stays true until the prize is shown or the server call fails,
 * so DroneSystem keeps the drone out of the pool until then.
 */
using System;
using System.Collections;
using Zaltanix.Frameworks.Achievements.Systems;
using zaltanix.ui;
using zaltanix.video;
using UnityEngine;
using Zenject;

namespace zaltanix.idlecats 
{
	public class DroneController : MonoBehaviour
	{
		public enum eAction
		{
			Idle = 0,
			Die = 1
		}
		public enum eType
		{
			BLACK = 0,
			GOLD = 1
		}
		
		public Animator animator;
		public eType type;
		public Transform cachedTransform;

		[HideInInspector] public eAction currentAction;
		[HideInInspector] public float lifeTimeLeft = 0f;

		[Inject] private DroneSystem _dronesystem;
		[Inject] private GameStaticModel _gameStaticModel;
		[Inject] private FarmSystem _farmSystem;
		[Inject] private GameController _gameController;
		[Inject] private MenuProvider _menuProvider;
		[Inject] private DiContainer _zenject;
		[Inject] private MusicSystem _musicSystem;
		[Inject] private IAchievementSystem _badgesDispatcher;

		/// <summary>
		/// Read by DroneSystem.ClearDrones, which keeps the drone while this is true even after its
		/// lifetime runs out.
		/// </summary>
		public bool isProcessing;
		/// <summary>
		/// Set on the first tap and cleared only by Show or Hide, so a drone pays out once per
		/// spawn.
		/// </summary>
		private bool _processed;
		private double _prizeAmount;
		private bool _waitServer;
		private bool _waitMenu;

		/// <summary>
		/// Resets all per-spawn state because pooled drones are reused, and Hide does the same.
		/// </summary>
		public void Show()
		{
			gameObject.SetActive(true);
			isProcessing = false;
			_processed = false;
			
			_waitServer = false;
			_waitMenu = false;
			_prizeAmount = 0;
		}
		
		public void Hide()
		{
			gameObject.SetActive(false);
			isProcessing = false;
			_processed = false;
			
			_waitServer = false;
			_waitMenu = false;
			_prizeAmount = 0;
		}

		/// <summary>
		/// The enum name is used as the animator trigger, so the animator needs triggers named Idle
		/// and Die.
		/// </summary>
		public void PlayAction(eAction action)
		{
			currentAction = action;
			string actionString = action.ToString();
			
			TriggerAnim(actionString);
		}

		private void TriggerAnim(string name)
		{
			animator.SetTrigger(name);
		}

		public void OnDroneClick()
		{
			if (isProcessing || _processed)	return;
			isProcessing = true;
			_processed = true;
			PlayAction(eAction.Die);
			_musicSystem.PlayDroneTap(type);

			// Cuts the remaining life to the die animation length, so the drone is cleared about
			// two seconds after the tap once processing has ended.
			lifeTimeLeft = DroneSystem.DIE_ANIMATION_DURATION;
			Vector3 point = animator.gameObject.transform.position;
			point.y = 0;
			cachedTransform.position = point;
			
			_gameController.IncreaseQuestProgress(LocalQuestModel.eType.BIRD_CATCH_1, 1);
			_badgesDispatcher.AddProgress("IAT_AC_3", 1);
			
			ClaimPrize();
		}

		public void ClaimPrize()
		{
			DroneStaticModel droneStaticModel = _gameStaticModel.GetDrone(type.ToString());
			switch (type)
			{
				case eType.BLACK:
					_prizeAmount = CalculateCashPrize(droneStaticModel);
					StartCoroutine(WaitAndShowPrize(ShowGiftWidget)); //show cash simple widget
					break;
				case eType.GOLD:
					float random = UnityEngine.Random.Range(0f, 100f);
					// A roll from 0 to 100 that is at or below cash_probability gives cash, so a
					// value of 30 gives cash about 30% of the time.
					if (random <= droneStaticModel.cash_probability)
					{
						// premio en efectivo
						_prizeAmount = CalculateCashPrize(droneStaticModel);
						StartCoroutine(WaitAndShowPrize(ShowCashVideoPopup)); //mostrar el popup para pedir un video, y dar el premio en efectivo
					}
					else
					{
						// premio en gemas, hace una llamada al server
						_waitMenu = true;
						// Gems need both the one-second wait and the server reply. Whichever
						// finishes last finds both flags clear in TryShowGemsVideoPopup and shows
						// the popup exactly once.
						_waitServer = true;
						StartCoroutine(WaitAndShowPrize(TryShowGemsVideoPopup)); //mostrar el popup para pedir un video, y dar el premio en gemas
						CallDroneKill call = _zenject.Resolve<CallDroneKill>();
						call.Call(OnServerCompleteEvent, OnServerFailedEvent);
					}
					break;
			}
		}

		/// <summary>
		/// Picks a tier from cumulative weights, picks a ratio between that tier's min and max, and
		/// scales farm earnings by it and the crow bonus. With weights 50, 30, 20 and a roll of 65,
		/// the running sum first exceeds the roll at 80, so index 1 wins. Earnings of 1000, a ratio
		/// of 2.5 and a bonus of 0.2 then give 3000. A roll that is not below the total keeps tier
		/// 0.
		/// </summary>
		private double CalculateCashPrize(DroneStaticModel droneStaticModel)
		{
			// random la cantidad de dinero
			double farmEarnings = _farmSystem.GetMoneyEarningsWithMinimum();
			float randomValue = UnityEngine.Random.Range(0f, 100f);
			float currentProb = 0f;
			int winnerIndex = 0;
			for (int i = 0; i < droneStaticModel.probabilities.Length; i++)
			{
				currentProb += droneStaticModel.probabilities[i];
				if (randomValue < currentProb)
				{
					winnerIndex = i;
					break;
				}
			}

			float minAmount = droneStaticModel.min_amount[winnerIndex];
			float maxAmount = droneStaticModel.max_amount[winnerIndex];
			
			float randomCoinsRatio = UnityEngine.Random.Range(minAmount, maxAmount);
			float birdBonus = 1 + _gameController.model.crowRewardBonusMultiplier;
			return farmEarnings * randomCoinsRatio * birdBonus;
		}

		private void ShowGiftWidget()
		{
			_gameController.model.AddMoney(_prizeAmount);
			
			MainMenu mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
			mainMenu.birdGiftWidget.SetMoney(_prizeAmount);
			mainMenu.birdGiftWidget.Show();
			_musicSystem.PlayUISound("ui_coins_quak");
			isProcessing = false;
		}

		private void ShowCashVideoPopup()
		{
			BirdVideoPopup birdVideoPopup = _menuProvider.GetMenuNow<BirdVideoPopup>("BirdVideoPopup");
			birdVideoPopup.SetGift(BirdVideoPopup.eGiftType.GOLD, _prizeAmount);
			birdVideoPopup.Show();
			isProcessing = false;
		}

		private void OnServerCompleteEvent(zaltanix.coreserver.calls.CallBase result)
		{
			CallDroneKill call = (CallDroneKill)result;
			_prizeAmount = call.prizeGems;
			_waitServer = false;
			TryShowGemsVideoPopup();
		}
		
		/// <summary>
		/// After a failure the gem popup never appears, because _waitServer stays true. Clearing
		/// isProcessing lets DroneSystem reclaim the drone.
		/// </summary>
		private void OnServerFailedEvent(zaltanix.coreserver.calls.CallBase result)
		{
			isProcessing = false;
		}

		private void TryShowGemsVideoPopup()
		{
			if (_waitServer || _waitMenu)
			{
				//do nothing not commplete requisites
			}
			else
			{
				ShowGemsVideoPopup();	
			}
		}
		
		private void ShowGemsVideoPopup()
		{
			BirdVideoPopup birdVideoPopup = _menuProvider.GetMenuNow<BirdVideoPopup>("BirdVideoPopup");
			birdVideoPopup.SetGift(BirdVideoPopup.eGiftType.GEMS, _prizeAmount);
			birdVideoPopup.Show();
			isProcessing = false;
		}

		/// <summary>
		/// Holds _waitMenu true for the whole one-second delay, so the gem path can tell when the
		/// delay is over.
		/// </summary>
		IEnumerator WaitAndShowPrize(Action showAction)
		{
			_waitMenu = true;
			yield return new WaitForSeconds(1);
			_waitMenu = false;
			showAction.Invoke();
		}
	}
}
