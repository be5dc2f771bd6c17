/*
 * Deactivates its own game object when DisableObject is called.
 */
using UnityEngine;

namespace zaltanix.idlecats 
{
	public class DroneEventsReceiver : MonoBehaviour {
		
		public void DisableObject()
		{
			gameObject.SetActive(false);
		}
	}
}
