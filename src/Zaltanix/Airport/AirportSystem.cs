/*
 * Gives the airport one entry point: the first farm model, its level and built terminals, the
 * scene systems for landing areas, transports and passengers, and a helper that instantiates
 * prefabs through the injection container. The constructor stores that container in a static
 * property, so an AirportSystem must be constructed before CreateVisual is called. Each of the two
 * random-index methods keeps its own pool, so indexes are dealt out without repeats until that
 * pool runs dry.
 */
using Zaltanix.Airport.LandingAreas;
using Zaltanix.Airport.Passengers;
using Zaltanix.Airport.Transport;
using zaltanix.idlecats;
using UnityEngine;
using Zenject;

namespace Zaltanix.Airport
{
    public class AirportSystem : FarmSystem
	{
		/// <summary>
		/// A crop level of -1 marks an unbuilt terminal slot. For crop levels {0, 2, -1},
		/// BuiltTerminalsAmount is 2.
		/// </summary>
		public const int NOT_BUILT_LEVEL = -1;

		private LandingAreasSystem _landingAreas;

		private TransportHangarsSystem _transports;

		private PassengersSystem _passengers;

		public AirportSystem(DiContainer container)
		{
			InjectionContainer = container;
		}

		// Propreties

		public LandingAreasSystem LandingAreas
		{
			get
			{
				// The first access looks the component up in the loaded scene and ties it to the
				// current model. Later accesses return the cached reference.
				if (_landingAreas == null)
				{
					_landingAreas = Object.FindObjectOfType<LandingAreasSystem>();
					_landingAreas.AssociateWith(Model);
				}

				return _landingAreas;
			}
		}

		public TransportHangarsSystem Transports
		{
			get
			{
				if (_transports == null)
				{
					_transports = Object.FindObjectOfType<TransportHangarsSystem>();
					_transports.AssociateWith(Model);
				}

				return _transports;
			}
		}

		public PassengersSystem Passengers
		{
			get
			{
				if (_passengers == null)
				{
					_passengers = Object.FindObjectOfType<PassengersSystem>();
					_passengers.AssociateWith(Model);
				}

				return _passengers;
			}
		}

		public FarmModel Model => modelManager.models[0];

		public int Level => GetLevel(Model);

		public static DiContainer InjectionContainer { get; private set; }

		public void Initialize()
		{
			LandingAreas.AssociateWith(Model);
			Transports.AssociateWith(Model);
			Passengers.AssociateWith(Model);
		}

		public static int GetLevel(FarmModel model)
		{
			return model.dynamicModel.level;
		}

		public int BuiltTerminalsAmount
		{
			get
			{
				var numBuilt = 0;
				for (int i = 0, count = Model.dynamicModel.cropLevels.Count; i < count; i++)
				{
					if (Model.dynamicModel.cropLevels[i] > NOT_BUILT_LEVEL)
					{
						numBuilt++;
					}
				}
				return numBuilt;
			}
		}

		public static GameObject CreateVisual(string prefabPath, Transform parent)
		{
			var prefab = Resources.Load<GameObject>(prefabPath);

			if (prefab == null)
			{
				Debug.LogError("Failed to find prefab at " + prefabPath);
				return null;
			}

			// Instantiating through the container lets it inject into the prefab's components. The
			// copy is then moved under the parent and snapped to the parent's world position and
			// rotation.
			var newObject = InjectionContainer.InstantiatePrefab(prefab);
			newObject.transform.SetParent(parent);
			newObject.transform.position = parent.position;
			newObject.transform.rotation = parent.rotation;

			return newObject;
		}

		// Terminals

		System.Collections.Generic.List<int> _availableTerminalIndexes;

		/// <summary>
		/// Picks a random index = to the terminal. 
		/// This avoids repeats since it picks an index that is not existing/cleared from the available index_pool
		/// </summary>
		public int RandomTerminalIndex()
		{
			// first time to check
			var terminalsAmount = BuiltTerminalsAmount;
			// Works as a shuffle bag. With 3 built terminals the pool is {0, 1, 2}, and each call
			// removes one random entry. The pool is refilled only after all three have been dealt,
			// so no index repeats within a round.
			if (_availableTerminalIndexes == null)
			{
				_availableTerminalIndexes = new System.Collections.Generic.List<int>(terminalsAmount);
			}

			// Indexes of terminals no longer built (after a prestige or an evolution) are dropped.
			_availableTerminalIndexes.RemoveAll(i => i >= terminalsAmount);
			// refill the collection before if its empty
			if (_availableTerminalIndexes.Count < 1)
			{
				for (int i = 0; i < terminalsAmount; i++)
				{
					_availableTerminalIndexes.Add(i);
				}
			}

			// No terminal built: -1, which the vehicle's one-based Terminal turns into 0, no terminal.
			if (_availableTerminalIndexes.Count < 1) return -1;

			var indexPosition = Random.Range(0, _availableTerminalIndexes.Count);
			var index = _availableTerminalIndexes[indexPosition];
			_availableTerminalIndexes.RemoveAt(indexPosition);

			return index;
		}

		public int RandomLandingAreaIndex()
		{
			var unlockedCount = LandingAreas.UnlockedLandingAreasAmount;
			if (_availableLandingAreaIndexes == null)
			{
				_availableLandingAreaIndexes = new System.Collections.Generic.List<int>(unlockedCount);
			}

			// Uses the same bag scheme as terminals, sized by the unlocked landing areas. If the
			// count shrinks from 3 to 2, index 2 is dropped from a partly dealt pool.
			_availableLandingAreaIndexes.RemoveAll(i => i >= unlockedCount);
			// refill the collection before if its empty
			if (_availableLandingAreaIndexes == null || _availableLandingAreaIndexes.Count < 1)
			{
				for (int i = 0; i < unlockedCount; i++)
				{
					_availableLandingAreaIndexes.Add(i);
				}
			}

			// No landing area unlocked: -1, which the vehicle's LandingArea turns into 0, none.
			if (_availableLandingAreaIndexes.Count < 1) return -1;

			var indexPosition = Random.Range(0, _availableLandingAreaIndexes.Count);
			var index = _availableLandingAreaIndexes[indexPosition];
			_availableLandingAreaIndexes.RemoveAt(indexPosition);

			return index;
		}

        System.Collections.Generic.List<int> _availableLandingAreaIndexes;
	}
}
