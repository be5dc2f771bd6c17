/*
 * Switches a landing area's sidewalk between four mutually exclusive pieces: left corner, both
 * corners, right corner or no corners. Each Show method activates one piece and deactivates the
 * other three. Any piece not assigned in the prefab is skipped.
 */
using UnityEngine;

namespace Zaltanix.Airport.LandingAreas
{
	/// <summary>
	/// This is to adjust each building parts
	/// </summary>
	public class LandingAreaView : MonoBehaviour
	{
		[SerializeField] private GameObject _leftPiece;

		/// <summary>
		/// This single object is the both-corners piece; showing both corners does not combine the
		/// left and right pieces.
		/// </summary>
		[SerializeField] private GameObject _leftAndRightPiece;

		[SerializeField] private GameObject _rightPiece;

		[SerializeField] private GameObject _noCornersPiece;

		// Methods
		public void ShowLeftCorner()
		{
			if(_leftPiece != null) _leftPiece.SetActive(true);
			if (_leftAndRightPiece != null) _leftAndRightPiece.SetActive(false);
			if (_rightPiece != null) _rightPiece.SetActive(false);
			if (_noCornersPiece != null) _noCornersPiece.SetActive(false);
		}

		public void ShowBothCorners()
		{
			if (_leftPiece != null) _leftPiece.SetActive(false);
			if (_leftAndRightPiece != null) _leftAndRightPiece.SetActive(true);
			if (_rightPiece != null) _rightPiece.SetActive(false);
			if (_noCornersPiece != null) _noCornersPiece.SetActive(false);
		}

		public void ShowRightCorner()
		{
			if (_leftPiece != null) _leftPiece.SetActive(false);
			if (_leftAndRightPiece != null) _leftAndRightPiece.SetActive(false);
			if (_rightPiece != null) _rightPiece.SetActive(true);
			if (_noCornersPiece != null) _noCornersPiece.SetActive(false);
		}

		/// <summary>
		/// LandingAreasSystem picks this state for a locked slot whose right neighbour is also
		/// locked.
		/// </summary>
		public void ShowNoCorners()
		{
			if (_leftPiece != null) _leftPiece.SetActive(false);
			if (_leftAndRightPiece != null) _leftAndRightPiece.SetActive(false);
			if (_rightPiece != null) _rightPiece.SetActive(false);
			if (_noCornersPiece != null) _noCornersPiece.SetActive(true);
		}

	}
}
