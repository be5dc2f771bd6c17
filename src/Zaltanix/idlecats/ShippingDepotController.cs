/*
 * Fires the animator's trigger whenever any collider enters this object's trigger.
 */
using UnityEngine;

namespace zaltanix.idlecats {
  public class ShippingDepotController : MonoBehaviour {

    public Animator animator;

    private void OnTriggerEnter(Collider other) {
      animator.SetTrigger("Trigger");
    }

  }
}
