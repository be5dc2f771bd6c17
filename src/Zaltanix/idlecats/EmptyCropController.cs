/*
 * Shows or hides an optional dialog object, and turns the dialog back on whenever this component
 * is disabled.
 */
using UnityEngine;

namespace zaltanix.idlecats 
{
	public class EmptyCropController : MonoBehaviour
	{
		public GameObject dialogObject;

		public void EnableDialog()
		{
			if (dialogObject != null)
			{
				dialogObject.SetActive(true);
			}
		}

		public void DisableDialog()
		{
			if (dialogObject != null)
			{
				dialogObject.SetActive(false);
			}
		}
		
		private void OnDisable()
		{
			EnableDialog();
		}
	}
}
