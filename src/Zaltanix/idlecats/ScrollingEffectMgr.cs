using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace zaltanix.idlecats
{
	public class ScrollingEffectMgr : MonoBehaviour
	{

		/// <summary>
		/// the scroll speed of the item to get a parallax effect
		/// </summary>
		public float ScrollSpeed = 1.0f;
		/// <summary>
		/// the offset to make an item's repeating.
		/// </summary>
		public float jumpOffset = 1.0f;

		public Image image;

		RectTransform _imageRectTransform;
		Vector3 _startPosition;

		void Awake()
		{
			_imageRectTransform = image.GetComponent<RectTransform>();
			// The image's own place, read once: a later start would read where the last one stopped.
			_startPosition = _imageRectTransform.localPosition;
		}

		public void StartAnimation()
		{
			StartCoroutine(Animate());
		}

		IEnumerator Animate()
		{
			float scrollPosition = 0;

			// This loop runs until the coroutine is stopped or the object is disabled. Calling
			// StartAnimation again starts a second loop on top of the first.
			while (true)
			{
				_imageRectTransform.localPosition = new Vector3(_startPosition.x, _startPosition.y - scrollPosition, _startPosition.z);
				// The modulo wraps the offset back to 0 at each jumpOffset, so the image loops.
				// jumpOffset must be non-zero.
				scrollPosition = (scrollPosition + ScrollSpeed * Time.deltaTime) % jumpOffset;

				yield return null;
			}
		}
	}
}
