/*
 * Combines one farm's saved state with its JSON template and holds runtime multipliers and
 * counters that are written elsewhere. Level-indexed getters clamp to the last entry of the
 * template arrays, and crop and vehicle lookups read the per-slot level lists. The production
 * helpers turn plants and multipliers into per-second growth and fruit counts. Both models must be
 * bound through Init before any getter is used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace zaltanix.idlecats
{
	public class FarmModel : IModelType
	{
		public double maxPlants;
		public double vehicleCapacity;
		public float fruitValue;

		public int maxResistance;
		public float resistance;
		public float resistanceRegen;
		public float lastClickTimeLeft;

		public float tapValueMultiplier; 

		public int researchLevelsCount;
		
		public float fruitsMultiplier;
		public float fruitValueMultiplier;
		
		public float tapValueMultiplierIncrease;
		public float maxTapValueMultiplierIncrease;
		public float maxTapValueMult;
		
		public float maxPlantsMultiplier;
		public float resistanceRegenMultiplier;
		public float maxResistanceIncrease;
		
		public double plantsIncreasePerMin;
		public float vehicleCapacityMultiplier;
		public int maxVehiclesIncrease;
		public float plantsIncreasePerMinMultiplier;
		
		public float buildingCostMultiplier;
		public float vehicleCostMultiplier;
		public float researchCostMultiplier;
		
		public float plantsIncreasePerMinMultiplierNotPlaying;
		
		public CharacterController mayor;
		public CharacterController mechanic;
		public CharacterController scientist;
		
		public int fruitLevelDiscovered;
		
		public enum eWarningMode
		{
			NONE,
			ENABLED,
			DISABLED
		}
		public eWarningMode cropWarningMode;
		public eWarningMode vehicleWarningMode;
		
		public List<ResearchModel> researches = new List<ResearchModel>();
		public List<CharacterController> farmers = new List<CharacterController>();
		public List<CharacterController> managers = new List<CharacterController>();

		public List<int> cropPlantModes = new List<int>();

		public FarmModel(FarmDynamicModel newDynamicModel, FarmStaticModel newStaticModel)
		{
			Init(newDynamicModel, newStaticModel);
		}

		public FarmDynamicModel dynamicModel { get; private set; }
		public FarmStaticModel staticModel { get; private set; }

		//Forwarding the dynamic static properties
		public int id
		{
			// Writes go through to the dynamic model, so both views share one id.
			get => dynamicModel.id;
			set => dynamicModel.id = value;
		}
		
		/// <summary>
		/// Comes from the template, not from the dynamic model's own templateId field.
		/// </summary>
		public string templateId => staticModel.id;
		
		//Forwarding the dynamic properties
		public double plants
		{
			get => dynamicModel.plants;
			set => dynamicModel.plants = value;
		}

		public void Init(FarmDynamicModel newDynamicModel, FarmStaticModel newStaticModel)
		{
			dynamicModel = newDynamicModel;
			staticModel = newStaticModel;
		}

		public float GetFruitValueMultiplier(int farmLevel)
		{
			// Levels past the end of the table reuse its last value, so with five entries level 8
			// reads index 4. The level must not be negative.
			int lastIndex = Mathf.Min(farmLevel,staticModel.fruit_values.Length - 1);
			return staticModel.fruit_values[lastIndex];
		}

		public double GetVehicleMaxFruits(int vehicleLevel)
		{
			int lastIndex = Mathf.Min(vehicleLevel,staticModel.vehicle_max_fruits.Length - 1);
			return staticModel.vehicle_max_fruits[lastIndex];
		}

		public double GetMaxPlants(int cropLevel)
		{
			int lastIndex = Mathf.Min(cropLevel,staticModel.crop_max_plants.Length - 1);
			return staticModel.crop_max_plants[lastIndex];
		}
		
		/// <summary>
		/// Returns -1 for an index beyond the list instead of throwing.
		/// </summary>
		public int GetCropLevel(int index)
		{
			List<int> list = dynamicModel.cropLevels;
			if (index < list.Count)
			{
				return list[index];
			}

			return -1;
		}

		/// <summary>
		/// Counts slots whose level equals the given value exactly, and the vehicle version below
		/// works the same way.
		/// </summary>
		public int GetNumCropsAtLevel(int level)
		{
			int numCropsLevel = 0;
			List<int> list = dynamicModel.cropLevels;
			for (int i = 0; i < list.Count; i++)
			{
				int cropLevel = list[i];
				if (cropLevel == level)
				{
					numCropsLevel++;
				}
			}

			return numCropsLevel;
		}
		
		public int GetVehicleLevel(int index)
		{
			List<int> list = dynamicModel.vehicleLevels;
			if (index < list.Count)
			{
				return list[index];
			}

			return -1;
		}
		
		public int GetNumVehiclesAtLevel(int level)
		{
			int numVehiclesLevel = 0;
			List<int> list = dynamicModel.vehicleLevels;
			for (int i = 0; i < list.Count; i++)
			{
				int vehicleLevel = list[i];
				if (vehicleLevel == level)
				{
					numVehiclesLevel++;
				}
			}

			return numVehiclesLevel;
		}

		public int GetMaxVehicles()
		{
			// Template base plus the runtime increase, so a base of 3 with an increase of 2 allows
			// 5 vehicles.
			return (staticModel.max_vehicles + maxVehiclesIncrease);
		}

		/// <summary>
		/// Counts only entries of zero or more, so slots holding a negative level are not counted.
		/// </summary>
		public int GetNumVehicles()
		{
			int count = 0;
			for (int i = 0; i < dynamicModel.vehicleLevels.Count; i++)
			{
				int lvl = dynamicModel.vehicleLevels[i];
				if (lvl >= 0)
				{
					count++;
				}
			}
			
			return count;
		}

		/// <summary>
		/// Scans the ascending thresholds from the top and returns how many the plant count
		/// reaches. Thresholds 0, 100 and 500 with 250 plants give 2, and a count below the first
		/// threshold gives 0.
		/// </summary>
		public int GetNumFarmers()
		{
			for (int i = staticModel.plants_per_farmer.Length - 1; i >= 0; i--)
			{
				int farmerPlants = staticModel.plants_per_farmer[i];
				if (farmerPlants <= dynamicModel.plants)
				{
					return i + 1;
				}
			}

			return 0;
		}

		public float GetResistancePercentage()
		{
			return resistance / maxResistance;
		}
		

		public ResearchModel GetResearch(string templateId)
		{
			for (int i = 0; i < researches.Count; i++)
			{
				ResearchModel res = researches[i];
				
				if(res.templateId == templateId)
					return res;
			}

			return null;
		}

		/// <summary>
		/// Applies the multiplier to the per-minute rate and divides by 60, so 120 per minute with
		/// a multiplier of 0.5 gives 3 per second.
		/// </summary>
		public double GetPlantsIncreasePerSec()
		{
			double result = plantsIncreasePerMin * (1 + plantsIncreasePerMinMultiplier);
			result /= 60.0;
			return result;
		}

		public float GetTotalFruitsMultiplier()
		{
			return (1 + fruitsMultiplier) * staticModel.fruits_per_plant;
		}

		/// <summary>
		/// With 7.9 plants, fruits_per_plant 2 and fruitsMultiplier 0.5, the floor gives 7 plants
		/// and the result is 7 × 3 = 21.
		/// </summary>
		public double GetFruitsProduced()
		{
			// solo se calculo tomando en cuenta las plantas enteras
			double result = System.Math.Floor(plants);
			result *= GetTotalFruitsMultiplier();
			return result;
		}
	}
}
