using System.Collections.Generic;
using UnityEngine;

namespace zaltanix.idlecats
{
	public class GameCropModel
	{
		#region -- Member Functions ------------------------------------------------------------------

		/// <summary>
		/// Presumably a subset of allFarmerSpotTransforms; a spot taken by a farmer leaves this
		/// list.
		/// </summary>
		public List<Transform> freeFarmerSpotTransforms;
		public List<Transform> allFarmerSpotTransforms;
		public Transform[] managerSpotTransforms;

		#endregion
	}
}
