/*
 * Spawns and retires drones over time. Enable loads both drone configs and the camera, and it must
 * run before UpdateSystem, which then counts two timers down by the elapsed time it is given.
 * Black drones spawn from a per-drone wait range that is shortened while the MANY_BIRD booster is
 * active. Gold drones spawn only while the user is online and a video ad is available. Each
 * DroneController comes from the pool by prefab name, is tracked in activeDrones, and goes back to
 * the pool once its lifetime ends and it is not processing a tap.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using zaltanix.ui;
using zaltanix.video;
using UnityEngine;
using Zenject;

namespace zaltanix.idlecats 
{
	public class DroneSystem
	{
		[Inject] private GameController _gameController;
		[Inject] private GameStaticModel _gameStaticModel;
		[Inject] private ServerTimeController _serverTimeController;
		[Inject] private CharacterSystem _characterSystem;
		[Inject] private FarmSystem _farmSystem;
		[Inject] private MenuProvider _menuProvider;
		[Inject] private UserController _userController;
		[Inject] private VideoAdSystem _videoSystem;
		[Inject] private IAnalyticsProvider _analyticsProvider;
		
		/// <summary>
		/// Drones currently out of the pool; ClearDrones ages them and removes them on each update.
		/// </summary>
		private List<DroneController> activeDrones = new List<DroneController>();

		private GameConfigStaticModel _gameConfig;
		private Plane _plane;
		private Transform _mainCameraTransform;

		/// <summary>
		/// Lifetime of an untapped drone; DroneController lowers it to DIE_ANIMATION_DURATION when
		/// the drone is tapped.
		/// </summary>
		public const float MOVE_ANIMATION_DURATION = 30f;
		public const float DIE_ANIMATION_DURATION = 2f;
		
		private const string DRONE_NAME = "Bird_black";
		private const string PRO_DRONE_NAME = "Bird_gold";

		/// <summary>
		/// Replaced by Enable before any countdown starts.
		/// </summary>
		private float timeUntilNextDrone = 20;
		private float timeUntilNextProDrone = 50;

		private BoosterStaticModel _boosterModel;
		private DroneStaticModel _goldDroneModel;
		private DroneStaticModel _blackDroneModel;
		private bool _pause;

		public void PauseDrones()
		{
			_pause = true;
		}

		public void ResumeDrones()
		{
			_pause = false;
		}
		
		public void Enable()
		{
			_pause = false;
			
			_plane = new Plane(Vector3.up, Vector3.zero);
			_mainCameraTransform = _gameController.mapController.cameraMovementController.transform;

			_blackDroneModel = _gameStaticModel.GetDrone(DroneController.eType.BLACK.ToString());
			// A nonzero start_time fixes the first delay, and zero picks a random delay within the
			// wait range.
			if (_blackDroneModel.start_time != 0)
				timeUntilNextDrone = _blackDroneModel.start_time;
			else
				timeUntilNextDrone = UnityEngine.Random.Range(_blackDroneModel.min_wait_time,_blackDroneModel.max_wait_time);
			
			_goldDroneModel = _gameStaticModel.GetDrone(DroneController.eType.GOLD.ToString());
			if (_goldDroneModel.start_time != 0)
				timeUntilNextProDrone = _goldDroneModel.start_time;
			else
				timeUntilNextProDrone = UnityEngine.Random.Range(_goldDroneModel.min_wait_time,_goldDroneModel.max_wait_time);

			_boosterModel = _gameStaticModel.GetBooster(BoosterStaticModel.eBoosterId.MANY_BIRD.ToString());
		}

		public void UpdateSystem(float deltaTime)
		{
			if (_pause)
				return;
			
			int serverTimestamp = _serverTimeController.GetServerTimestamp ();
			int boosterEndTime = _gameController.model.GetBoosterEndTimestamp (BoosterStaticModel.eBoosterId.MANY_BIRD);
            // While the booster lasts, the timer is clamped to its bonus, so a bonus of 5 turns a
            // remaining 40 into 5 and spawns speed up at once.
            if (boosterEndTime > serverTimestamp)
            {
	            timeUntilNextDrone = Math.Min(_boosterModel.bonus, timeUntilNextDrone);
            }
            timeUntilNextDrone -= deltaTime;
			if (timeUntilNextDrone < 0)
			{
				CreateDrone(DRONE_NAME);
				if (boosterEndTime > serverTimestamp)
				{
					timeUntilNextDrone = _boosterModel.bonus;
				}
				else
				{
					timeUntilNextDrone = UnityEngine.Random.Range(_blackDroneModel.min_wait_time, _blackDroneModel.max_wait_time);
				}
			}

			if (!_userController.View.Model.isOffline)
			{
				// The gold timer restarts even when no video is available, so a skipped spawn
				// waits a full new interval.
				timeUntilNextProDrone -= deltaTime;
				if (timeUntilNextProDrone < 0)
				{
					timeUntilNextProDrone = UnityEngine.Random.Range(_goldDroneModel.min_wait_time, _goldDroneModel.max_wait_time);
					if (_videoSystem.IsVideoAvailable())
					{
						//Video && User!=OFFLINE
						CreateDrone(PRO_DRONE_NAME);
					}
					else
					{
						Debug.LogError("No video available, " + "No Golden bird is spawn");
						_analyticsProvider.SendEvent(new VideoAdEvent(VideoAdEvent.VIDEO_AD_EVENT_ACTION.GoldBirdFail, null, null));
					}
				}
			}

			ClearDrones(deltaTime);
		}

		private void CreateDrone(string droneName)
		{
			DroneController controller = GameObjectPool.instance.getObject(droneName).GetComponent<DroneController>();

			controller.lifeTimeLeft = MOVE_ANIMATION_DURATION;
			controller.cachedTransform.position = SelectPoint();
			// The integer Range excludes its upper bound, so the yaw is a whole degree from 0 to
			// 359.
			controller.cachedTransform.rotation = Quaternion.Euler(0f, (float)UnityEngine.Random.Range(0, 360), 0);
			controller.Show();
			controller.gameObject.SetActive(true);
			activeDrones.Add(controller);
		}

		private void ClearDrones(float deltaTime)
		{
			// Removals are collected first because activeDrones cannot be changed while it is
			// being enumerated.
			List<DroneController> toRemove = new List<DroneController>();
			foreach (var controller in activeDrones)
			{
				controller.lifeTimeLeft -= deltaTime;
				// A drone still processing a tap is kept even with negative life, and it is
				// removed on the first update after processing ends.
				if (controller.lifeTimeLeft <= 0f && controller.isProcessing == false)
				{
					toRemove.Add(controller);
				}
			}

			foreach (var controller in toRemove)
			{
				controller.Hide();
				GameObjectPool.instance.unloadObject(controller.gameObject);
				activeDrones.Remove(controller);
			}
		}

		/// <summary>
		/// Casts the camera's forward ray onto the ground plane y=0, so new drones appear where the
		/// camera looks. If the ray misses, it falls back to the world origin.
		/// </summary>
		public Vector3 SelectPoint()
		{
			Ray ray = new Ray(_mainCameraTransform.position, _mainCameraTransform.forward);
			float intersectionDistance;
			bool intersection = _plane.Raycast(ray, out intersectionDistance);

			if (intersection)
			{
				Vector3 groundPoint = ray.GetPoint(intersectionDistance);
				groundPoint.y = 0;
				return groundPoint;
			}

			return Vector3.zero;
		}
	}
}
