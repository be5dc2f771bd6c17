using UnityEngine;

namespace zaltanix.idlecats
{
    /// <summary>A visitor of the farms: it comes to a crop when the player taps it and walks off after its visit.</summary>
    public class NewClientView : MonoBehaviour
    {
        public Animator animator;

        /// <summary>The seconds left of its visit.</summary>
        public float timeLeft { get; set; }
    }
}
