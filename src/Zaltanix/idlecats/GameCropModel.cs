/*
 * Holds the scene spot transforms for one crop: farmer spots kept as two mutable lists, one of
 * free spots and one of all spots, plus a fixed array of manager spots.
 */
using System.Collections.Generic;
using UnityEngine;

namespace zaltanix.idlecats
{
	public class GameCropModel
	{
		#region -- Member Functions ------------------------------------------------------------------

		public List<Transform> freeFarmerSpotTransforms;
		public List<Transform> allFarmerSpotTransforms;
		public Transform[] managerSpotTransforms;

		#endregion
	}
}
