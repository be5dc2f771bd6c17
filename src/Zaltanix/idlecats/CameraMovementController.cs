using DG.Tweening;
using UnityEngine;

namespace zaltanix.idlecats
{
    /// <summary>
    /// The map camera's rig: the player pans it while its movement is on. Menus and sequences turn
    /// the movement off and on (OnDisable, OnEnable), and a tutorial holds it off with a lock of its
    /// own (OnDisableFromTutorial) that only the tutorial lifts.
    /// </summary>
    public class CameraMovementController : MonoBehaviour
    {
        public Camera CurrentCamera;
        public CameraZoomController cameraZoom;

        /// <summary>The interface's camera, for what the map shows over the menus.</summary>
        public Camera UICamera { get; set; }

        private bool _isEnabled = true;
        private bool _isLockedByTutorial;
        private Tween _moveTween;

        public bool isMovementEnabled => _isEnabled && !_isLockedByTutorial;

        public void OnEnable()
        {
            _isEnabled = true;
        }

        public void OnDisable()
        {
            _isEnabled = false;
        }

        public void OnEnableFromTutorial()
        {
            _isLockedByTutorial = false;
        }

        public void OnDisableFromTutorial()
        {
            _isLockedByTutorial = true;
        }

        /// <summary>Moves the rig so that it looks at a point of the ground, over the given seconds; a forced move runs even while the movement is off.</summary>
        public void MoveTween(Vector3 target, float duration, bool force)
        {
            if (!force && !isMovementEnabled)
            {
                return;
            }
            _moveTween?.Kill();
            Vector3 look = transform.forward;
            Vector3 position = look.y < -1e-4f ? target - look * (transform.position.y - target.y) / -look.y : target;
            _moveTween = transform.DOMove(position, duration);
        }
    }
}
