using UnityEngine;

namespace Zaltanix.Core.ImageEffects.Example
{
	/// <summary>
	/// Spins a Rigidbody about Axis at RotationSpeed degrees per second, moving it through physics.
	/// </summary>
	public class Rotate : MonoBehaviour
	{
		/// <summary>
		/// How fast to rotate the object in the specified axis
		/// </summary>
		[SerializeField] private float RotationSpeed;

		/// <summary>
		/// Axis of rotation
		/// </summary>
		[SerializeField] private Vector3 Axis;

		/// <summary>
		/// Rigidbody of the object we're rotating
		/// </summary>
		private Rigidbody _body;

		private void Awake()
		{
			// Needs a Rigidbody on the same object; FixedUpdate uses it every step.
			_body = GetComponent<Rigidbody>();
		}

		private void FixedUpdate() 
		{
			// Scales the per-second rotation by the step time, so the speed holds whatever the
			// fixed timestep is.
			Quaternion deltaRotation = Quaternion.Euler(Axis * RotationSpeed * Time.deltaTime);
			// Adds the step rotation to the current one; MoveRotation keeps the change inside the
			// physics step.
			_body.MoveRotation(_body.rotation * deltaRotation);
		}
	}
}
