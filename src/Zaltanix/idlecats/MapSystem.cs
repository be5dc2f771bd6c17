using UnityEngine;
using Zenject;

namespace zaltanix.idlecats
{
    /// <summary>
    /// Shows the player's game on the map: each owned farm with its built crops at their levels,
    /// its vehicles and its cats, the roads to the farms, the sign of the next farm to buy, and one
    /// silo for each silo the player has.
    /// </summary>
    public class MapSystem
    {
        [Inject] private GameController _gameController;
        [Inject] private FarmSystem _farmSystem;
        [Inject] private CharacterSystem _characterSystem;
        [Inject] private GameStaticModel _gameStaticModel;

        private MapController map => _gameController.mapController;

        public void RefreshMap()
        {
            for (int typeIndex = 0; typeIndex < map.farms.Length; typeIndex++)
            {
                MapFarmModel mapFarm = map.farms[typeIndex];
                FarmModel farmModel = _farmSystem.GetModel(typeIndex);
                if (farmModel != null)
                {
                    RefreshMapFarm(farmModel);
                    RefreshMapRoads(farmModel);
                    continue;
                }
                SetActive(mapFarm.farmObject, false);
                SetActive(mapFarm.roads, false);
                SetActive(mapFarm.buildFarmWarning, false);
            }
            int next = _farmSystem.modelManager.models.Count;
            if (_gameStaticModel.GetFarmByTypeIndex(next) != null)
            {
                ShowBuildFarmWarning(next);
            }
            ClearMapSilos();
            for (int i = 0; i < map.silos.Length; i++)
            {
                RefreshMapSilo(i);
            }
        }

        /// <summary>Takes a farm off the map (before it is shown again after an evolution or a prestige): its crops, vehicles and cats.</summary>
        public void ClearMapFarm(FarmModel farmModel)
        {
            MapFarmModel mapFarm = MapFarm(farmModel);
            if (mapFarm == null)
            {
                return;
            }
            foreach (MapCropModel crop in mapFarm.crops)
            {
                SetActive(crop.cropTransform?.gameObject, false);
            }
            foreach (VehicleController vehicle in mapFarm.vehicles)
            {
                vehicle?.SetLevel(-1);
            }
            for (int i = 0; i < farmModel.cropPlantModes.Count; i++)
            {
                farmModel.cropPlantModes[i] = -2;
            }
            _characterSystem.ClearFarmCharacters(farmModel);
        }

        public void RefreshMapFarm(FarmModel farmModel)
        {
            MapFarmModel mapFarm = MapFarm(farmModel);
            if (mapFarm == null)
            {
                return;
            }
            SetActive(mapFarm.farmObject, true);
            SetActive(mapFarm.buildFarmWarning, false);
            for (int i = 0; i < mapFarm.crops.Length; i++)
            {
                RefreshMapCrop(farmModel, i);
            }
            for (int i = 0; i < mapFarm.vehicles.Length; i++)
            {
                RefreshMapShippingDepot(farmModel, i);
            }
            _characterSystem.CreateFarmCharacters(farmModel);
        }

        /// <summary>Shows a crop once built, with the view of its level, and the empty crop until then; its plant mode keeps the level shown (-2 for none yet).</summary>
        public void RefreshMapCrop(FarmModel farmModel, int cropIndex)
        {
            MapFarmModel mapFarm = MapFarm(farmModel);
            if (mapFarm == null || cropIndex >= mapFarm.crops.Length)
            {
                return;
            }
            MapCropModel crop = mapFarm.crops[cropIndex];
            int level = farmModel.GetCropLevel(cropIndex);
            SetActive(crop.cropTransform?.gameObject, level >= 0);
            SetActive(crop.emptyCrop?.gameObject, level < 0);
            for (int i = 0; i < crop.levelViews.Length; i++)
            {
                SetActive(crop.levelViews[i], level >= 0 && i == Mathf.Min(level, crop.levelViews.Length - 1));
            }
            while (farmModel.cropPlantModes.Count <= cropIndex)
            {
                farmModel.cropPlantModes.Add(-2);
            }
            farmModel.cropPlantModes[cropIndex] = level >= 0 ? level : -2;
        }

        /// <summary>Shows one of the farm's vehicles at its level.</summary>
        public void RefreshMapShippingDepot(FarmModel farmModel, int vehicleIndex)
        {
            MapFarmModel mapFarm = MapFarm(farmModel);
            if (mapFarm != null && vehicleIndex < mapFarm.vehicles.Length)
            {
                mapFarm.vehicles[vehicleIndex]?.SetLevel(farmModel.GetVehicleLevel(vehicleIndex));
            }
        }

        /// <summary>Shows the silo of that index, once the player has it.</summary>
        public void RefreshMapSilo(int siloIndex)
        {
            if (siloIndex < map.silos.Length)
            {
                SetActive(map.silos[siloIndex], siloIndex < _gameController.model.silos.silos);
            }
        }

        /// <summary>Takes off the map the silos the player no longer has (a prestige leaves one).</summary>
        public void ClearMapSilos()
        {
            int silos = _gameController.model.silos.silos;
            for (int i = silos; i < map.silos.Length; i++)
            {
                SetActive(map.silos[i], false);
            }
        }

        public void RefreshMapRoads(FarmModel farmModel)
        {
            SetActive(MapFarm(farmModel)?.roads, true);
        }

        /// <summary>Shows the sign of the farm of that type index, the next one to buy.</summary>
        public void ShowBuildFarmWarning(int typeIndex)
        {
            if (typeIndex < map.farms.Length)
            {
                SetActive(map.farms[typeIndex].buildFarmWarning, true);
            }
        }

        private MapFarmModel MapFarm(FarmModel farmModel)
        {
            int typeIndex = farmModel.staticModel.type_index;
            return typeIndex < map.farms.Length ? map.farms[typeIndex] : null;
        }

        private static void SetActive(GameObject go, bool active)
        {
            if (go != null && go.activeSelf != active)
            {
                go.SetActive(active);
            }
        }
    }
}
