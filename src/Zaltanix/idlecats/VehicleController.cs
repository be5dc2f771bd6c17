using UnityEngine;

namespace zaltanix.idlecats
{
    /// <summary>A vehicle on the map: its animator plays its trips, at the level the farm's vehicle has.</summary>
    public class VehicleController : MonoBehaviour
    {
        public Animator animator;

        public int level { get; private set; } = -1;

        /// <summary>Shows the vehicle at a level, or hides it for a slot with no vehicle (-1).</summary>
        public void SetLevel(int newLevel)
        {
            level = newLevel;
            gameObject.SetActive(newLevel >= 0);
            if (newLevel >= 0 && animator != null && animator.gameObject.activeInHierarchy)
            {
                animator.SetInteger("Level", newLevel);
            }
        }
    }
}
