using DG.Tweening;
using UnityEngine;

namespace zaltanix.idlecats
{
    /// <summary>
    /// The map camera's zoom, from 0 (nearest) to 1 (farthest): the camera sits that far along the
    /// rig's view, between minDistance and maxDistance. The player pinches it while zoom is on;
    /// menus and tutorials turn it off and on as they do the camera's movement.
    /// </summary>
    public class CameraZoomController : MonoBehaviour
    {
        public float minDistance = 10f;
        public float maxDistance = 40f;

        private bool _isEnabled = true;
        private bool _isLockedByTutorial;
        private float _zoom = 0.5f;
        private Tween _zoomTween;

        public float zoom => _zoom;

        public bool isZoomEnabled => _isEnabled && !_isLockedByTutorial;

        public void OnEnable()
        {
            _isEnabled = true;
        }

        public void EnableZoom()
        {
            _isEnabled = true;
        }

        public void DisableZoom()
        {
            _isEnabled = false;
        }

        public void EnableZoomFromTutorial()
        {
            _isLockedByTutorial = false;
        }

        public void DisableZoomFromTutorial()
        {
            _isLockedByTutorial = true;
        }

        public void ApplyZoom(float newZoom)
        {
            _zoomTween?.Kill();
            SetZoom(newZoom);
        }

        /// <summary>Zooms to a value over the given seconds.</summary>
        public void ZoomTween(float newZoom, float duration)
        {
            _zoomTween?.Kill();
            _zoomTween = DOTween.To(() => _zoom, SetZoom, newZoom, duration);
        }

        private void SetZoom(float newZoom)
        {
            _zoom = Mathf.Clamp(newZoom, 0f, 1f);
            transform.localPosition = new Vector3(0f, 0f, -(minDistance + (maxDistance - minDistance) * _zoom));
        }
    }
}
