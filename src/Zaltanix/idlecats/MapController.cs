using UnityEngine;

namespace zaltanix.idlecats
{
    /// <summary>The map of the game scene: its camera, the farms' places by type index, the silos and the effect that points at a crop.</summary>
    public class MapController : MonoBehaviour
    {
        public CameraMovementController cameraMovementController;
        public ParticleSystem targetCropFx;
        public MapFarmModel[] farms = new MapFarmModel[0];
        /// <summary>The silos' places, one shown for each silo the player has.</summary>
        public GameObject[] silos = new GameObject[0];
    }
}
