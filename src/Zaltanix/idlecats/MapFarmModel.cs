using System;
using UnityEngine;

namespace zaltanix.idlecats
{
    /// <summary>
    /// A farm's place on the map: the farm (shown once owned) with its laboratory, crops, shipping
    /// depot and vehicles, the road that leads to it, and the sign of a farm that can be built.
    /// </summary>
    [Serializable]
    public class MapFarmModel
    {
        public GameObject farmObject;
        public Transform laboratoryTransform;
        public MapCropModel[] crops = new MapCropModel[0];
        public Transform shippingDepotTransform;
        public VehicleController[] vehicles = new VehicleController[0];
        public GameObject roads;
        public GameObject buildFarmWarning;
    }
}
