/*
 * Keeps the farms' cats on the map, drawn from GameObjectPool and stored on each FarmModel
 * (farmers, managers, mayor, mechanic, scientist). Enable builds each farm's missing cats.
 * UpdateSystem then resizes the farmers and sets farmers and keepers planting while the farm's
 * plants are below maxPlants. Positions come from MapController's farm at the farm's type index. A
 * missing map entry gives a null spot, which Init turns into the origin. ClearFarmCharacters
 * returns everything so that a later CreateFarmCharacters rebuilds from scratch.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace zaltanix.idlecats
{
    /// <summary>
    /// The cats of the farms on the map, from the world's pool: a keeper at each built crop, as
    /// many farmers as the farm's plants call for (FarmModel.GetNumFarmers), spread over its
    /// crops, and the mayor, mechanic and scientist once their premium researches are bought. The
    /// cats plant while their farm's crops have room.
    /// </summary>
    public class CharacterSystem
    {
        /// <summary>
        /// These are pool object names for GameObjectPool.getObject. Farmers and crop keepers share
        /// the Cat object and differ only by the role given to Init.
        /// </summary>
        public const string CAT_NAME = "Cat";
        public const string MAYOR_NAME = "Mayor";
        public const string MECHANIC_NAME = "Mechanic";
        public const string SCIENTIST_NAME = "Scientist";

        [Inject] private GameController _gameController;
        [Inject] private FarmSystem _farmSystem;

        /// <summary>
        /// CreateFarmCharacters adds only what a farm lacks, so calling this again does not
        /// duplicate keepers or premium characters.
        /// </summary>
        public void Enable()
        {
            foreach (FarmModel farm in _farmSystem.modelManager.models)
            {
                CreateFarmCharacters(farm);
            }
        }

        public void UpdateSystem(float deltaTime)
        {
            foreach (FarmModel farm in _farmSystem.modelManager.models)
            {
                // The farmer count is rechecked on every update, so it follows GetNumFarmers as
                // the farm's plants change.
                RefreshFarmers(farm);
                bool working = farm.plants < farm.maxPlants;
                foreach (CharacterController cat in farm.farmers)
                {
                    cat.SetWorking(working);
                }
                // Only farmers and keepers are toggled here. The mayor, mechanic and scientist
                // keep whatever animation state they have.
                foreach (CharacterController cat in farm.managers)
                {
                    cat.SetWorking(working);
                }
            }
        }

        /// <summary>Makes the cats a farm lacks: its crops' keepers, its farmers, and the premium researches' characters.</summary>
        public void CreateFarmCharacters(FarmModel farmModel)
        {
            List<int> cropLevels = farmModel.dynamicModel.cropLevels;
            for (int i = 0; i < cropLevels.Count; i++)
            {
                // A negative level marks an unbuilt crop. The Exists check on cropIndex keeps at
                // most one keeper per crop.
                if (cropLevels[i] >= 0 && !farmModel.managers.Exists(cat => cat.cropIndex == i))
                {
                    CreateCropCharacters(farmModel, i);
                }
            }
            RefreshFarmers(farmModel);
            // A premium character appears only when its slot is empty and the research's level is
            // above 0. A research absent from the model counts as not bought.
            if (farmModel.mayor == null && IsBought("FRIEND_TOWNHALL"))
            {
                CreateMayor(farmModel);
            }
            if (farmModel.mechanic == null && IsBought("MECHANIC"))
            {
                CreateMechanic(farmModel);
            }
            if (farmModel.scientist == null && IsBought("SCIENTIFIC"))
            {
                CreateScientist(farmModel);
            }
        }

        /// <summary>Returns all of a farm's cats to the pool.</summary>
        public void ClearFarmCharacters(FarmModel farmModel)
        {
            // All kinds of cats are gathered into one list so that a single loop unloads them.
            // Empty premium slots are skipped by the null check below.
            List<CharacterController> cats = new List<CharacterController>(farmModel.farmers);
            cats.AddRange(farmModel.managers);
            cats.Add(farmModel.mayor);
            cats.Add(farmModel.mechanic);
            cats.Add(farmModel.scientist);
            foreach (CharacterController cat in cats)
            {
                if (cat != null)
                {
                    GameObjectPool.instance.unloadObject(cat.gameObject);
                }
            }
            farmModel.farmers.Clear();
            farmModel.managers.Clear();
            farmModel.mayor = null;
            farmModel.mechanic = null;
            farmModel.scientist = null;
        }

        /// <summary>The keeper of a crop just built.</summary>
        public void CreateCropCharacters(FarmModel farmModel, int cropIndex)
        {
            farmModel.managers.Add(Create(CAT_NAME, CharacterController.eRole.CROP_KEEPER, cropIndex, CropSpot(farmModel, cropIndex)));
        }

        public void CreateMayor(FarmModel farmModel)
        {
            farmModel.mayor = Create(MAYOR_NAME, CharacterController.eRole.MAYOR, -1, LaboratorySpot(farmModel));
        }

        public void CreateMechanic(FarmModel farmModel)
        {
            farmModel.mechanic = Create(MECHANIC_NAME, CharacterController.eRole.MECHANIC, -1, MapFarm(farmModel)?.shippingDepotTransform);
        }

        public void CreateScientist(FarmModel farmModel)
        {
            farmModel.scientist = Create(SCIENTIST_NAME, CharacterController.eRole.SCIENTIST, -1, LaboratorySpot(farmModel));
        }

        /// <summary>Brings the farmers to the count the farm's plants call for, each at one of the built crops in turn.</summary>
        private void RefreshFarmers(FarmModel farmModel)
        {
            int wanted = farmModel.GetNumFarmers();
            // Surplus farmers are removed from the end of the list, so the most recently added go
            // first.
            while (farmModel.farmers.Count > wanted)
            {
                CharacterController cat = farmModel.farmers[farmModel.farmers.Count - 1];
                farmModel.farmers.RemoveAt(farmModel.farmers.Count - 1);
                GameObjectPool.instance.unloadObject(cat.gameObject);
            }
            List<int> built = new List<int>();
            for (int i = 0; i < farmModel.dynamicModel.cropLevels.Count; i++)
            {
                if (farmModel.dynamicModel.cropLevels[i] >= 0)
                {
                    built.Add(i);
                }
            }
            // With no built crop, no farmer is added, and the modulo below never divides by zero.
            while (farmModel.farmers.Count < wanted && built.Count > 0)
            {
                // Crops are assigned round-robin by the current farmer count. For example, with
                // built crops [0, 2] and 5 farmers wanted from none, they go to crops 0, 2, 0, 2,
                // 0.
                int cropIndex = built[farmModel.farmers.Count % built.Count];
                farmModel.farmers.Add(Create(CAT_NAME, CharacterController.eRole.FARMER, cropIndex, CropSpot(farmModel, cropIndex)));
            }
        }

        private CharacterController Create(string name, CharacterController.eRole role, int cropIndex, Transform spot)
        {
            CharacterController cat = GameObjectPool.instance.getObject(name).GetComponent<CharacterController>();
            cat.Init(role, cropIndex, spot);
            return cat;
        }

        private bool IsBought(string premiumResearch)
        {
            ResearchModel research = _gameController.model.GetResearchByTemplateId(premiumResearch);
            return research != null && research.level > 0;
        }

        private MapFarmModel MapFarm(FarmModel farmModel)
        {
            MapFarmModel[] farms = _gameController.mapController?.farms;
            int typeIndex = farmModel.staticModel.type_index;
            // Null when the map controller or its farms are missing, or when the type index lies
            // past the map's farms.
            return farms != null && typeIndex < farms.Length ? farms[typeIndex] : null;
        }

        private Transform CropSpot(FarmModel farmModel, int cropIndex)
        {
            MapCropModel[] crops = MapFarm(farmModel)?.crops;
            // A crop index beyond the map's crops gives a null spot rather than an error, and the
            // cat then stands at the origin.
            return crops != null && cropIndex < crops.Length ? crops[cropIndex].cropTransform : null;
        }

        private Transform LaboratorySpot(FarmModel farmModel) => MapFarm(farmModel)?.laboratoryTransform;
    }
}
