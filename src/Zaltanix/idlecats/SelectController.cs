using UnityEngine;

namespace zaltanix.idlecats
{
    /// <summary>
    /// A thing of the map that a tap selects (its collider is on the "Gameplay" layer): what it is,
    /// the farm it belongs to by type index, and which of the farm's crops or vehicles it is.
    /// </summary>
    public class SelectController : MonoBehaviour
    {
        public enum eType
        {
            NONE,
            INVALID,
            CROP,
            LABORATORY,
            SILO,
            SHIPPING_DEPOT,
            CROP_HUT,
            BIRD,
        }

        public eType type;
        public int farmTypeIndex;
        public int elementIndex;
    }
}
