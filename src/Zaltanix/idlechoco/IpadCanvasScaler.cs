/*
 * Sets the canvas scaler to match by height on screens whose aspect is at least 0.75, except two
 * listed resolutions, and by width otherwise. The result is also stored in a static field.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace zaltanix.idlechoco {
	public class IpadCanvasScaler : MonoBehaviour {
		public CanvasScaler canvasScaler;
		public static float matchWidthOrHeight;
		
		private bool _isSetup;
		
		private void OnEnable() {
			if(!_isSetup) {
				this.StartCoroutine(WaitAndSetup());
			}
		}
		
		private IEnumerator WaitAndSetup() {
			// Waits frame by frame for a main camera, because the aspect is read from it.
			while(Camera.main == null) {
				yield return null;
			}
			// Aspect is width over height, so a 1536×2048 screen (0.75) matches height and a
			// 1080×1920 screen (0.5625) matches width.
			if(Camera.main.aspect >= 0.75f && (Screen.width != 1125 || Screen.height != 2436) && (Screen.width != 1440 || Screen.height != 2960)) {
				matchWidthOrHeight = 1;
			} else {
				matchWidthOrHeight = 0;
			}
			canvasScaler.matchWidthOrHeight = matchWidthOrHeight;
			_isSetup = true;
		}
	}
}
