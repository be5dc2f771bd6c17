using UnityEngine;

namespace Zaltanix._GameArt.Core.ImageEffects
{
	/// <summary>
	/// Runs in edit mode too, so the effect shows in the Scene and Game views without entering play
	/// mode.
	/// </summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof(Camera))]
	public class CameraImageEffect : MonoBehaviour
	{
		/// <summary>
		/// Shader to use to apply an image effect to the screen
		/// </summary>
		public Material EffectMaterial;

		#region Methods
		/// <summary>
		/// Applies a shader to the camera's output
		/// </summary>
		protected void OnRenderImage(RenderTexture source, RenderTexture target) 
		{
			// Draws the source through the material into the target; the material's shader decides
			// the final image.
			Graphics.Blit(source, target, EffectMaterial);
		}
		#endregion 
	}
}
