/*
 * Groups a farm's crop models with the spot transforms for its mayors, scientist and mechanic. It
 * can also map a given mayor spot back to its position in the array.
 */
using UnityEngine;

namespace zaltanix.idlecats
{
	public class GameFarmModel
	{
		#region -- Member Functions ------------------------------------------------------------------

		public GameCropModel[] crops;
		public Transform[] mayorSpotTransforms;
		public Transform scientistSpotTransform;
		public Transform mechanicSpotTransform;

		#endregion
		#region -- Public Methods --------------------------------------------------------------------

		/// <summary>
		/// Searches linearly with Unity's == and returns the first matching index, or -1 when there
		/// is no match; for example, spots [A, B] with B give 1.
		/// </summary>
		public int GetMayorSpotIndex(Transform mayorSpot)
		{
			for (int i = 0; i < mayorSpotTransforms.Length; ++i)
			{
				Transform mayorSpotTransform = mayorSpotTransforms[i];

				if (mayorSpotTransform == mayorSpot)
				{
					return i;
				}
			}

			return -1;
		}

		#endregion
	}
}
