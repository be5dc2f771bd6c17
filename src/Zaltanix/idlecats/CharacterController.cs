using UnityEngine;

namespace zaltanix.idlecats
{
    /// <summary>A cat of a farm on the map: a farmer or a crop's keeper that plants while the crops have room, or the mayor, mechanic or scientist of the premium researches.</summary>
    public class CharacterController : MonoBehaviour
    {
        public enum eRole
        {
            FARMER,
            CROP_KEEPER,
            MAYOR,
            MECHANIC,
            SCIENTIST,
        }

        public Animator animator;

        public eRole role { get; private set; }

        /// <summary>The crop it works at, for a farmer or a crop's keeper.</summary>
        public int cropIndex { get; private set; }

        public bool isWorking { get; private set; }

        public void Init(eRole newRole, int newCropIndex, Transform spot)
        {
            role = newRole;
            cropIndex = newCropIndex;
            transform.position = spot != null ? spot.position : Vector3.zero;
            isWorking = false;
        }

        /// <summary>Plays or stops the planting ("Play" on its animator).</summary>
        public void SetWorking(bool working)
        {
            if (isWorking == working)
            {
                return;
            }
            isWorking = working;
            if (animator != null && animator.gameObject.activeInHierarchy)
            {
                animator.SetBool("Play", working);
            }
        }
    }
}
