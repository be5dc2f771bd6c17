/*
 * A tutorial menu that places an arrow at a target point, rotates it and bounces it along its
 * local X axis without end. ShowArrow stores the position and angle. It then either restarts the
 * animation at once, when the menu is already visible, or shows the menu. OnInAnimationStart
 * applies the stored values and plays one sequence that is built once and reused.
 */
using UnityEngine;
using zaltanix.ui;
using DG.Tweening;

namespace zaltanix.idlecats
{
    public class UITutorialArrowWidget : BasicMenu
    {
        public RectTransform arrowOutTransform;
        public RectTransform arrowLocalTransform;

        public RectTransform arrowTransform;

        private const float TWEEN_DURATION = 0.5f;
        private const float TWEEN_DISTANCE = 60;

        private Sequence _sequence;
        private Vector3 _position;
        private float _arrowAngle;

        public void ShowArrow(Transform targetTransform, float newArrowAngle)
        {
            Vector3 targetPosition = targetTransform.position;
            // Converts the target's world position into this widget's local space before it is
            // stored.
            Vector3 localPosition = GetComponent<RectTransform>().InverseTransformPoint(targetPosition);

            ShowArrow(localPosition, newArrowAngle);
        }

        public void ShowArrow(Vector3 position, float newArrowAngle)
        {
            _position = position;
            _arrowAngle = newArrowAngle;

            if (isVisible)
            {
                OnInAnimationStart();
            }
            else
            {
                Show();
            }
        }

        public void OnInAnimationStart()
        {
            // Built only once: 0.5 s out by 60 units with ease-out, then 0.5 s back with ease-in.
            // It loops forever (-1), starts paused and is not auto-killed, so the same sequence
            // can be played again on later calls.
            if (_sequence == null)
            {
                _sequence = DOTween.Sequence();
                _sequence.Append(arrowTransform.DOLocalMoveX(TWEEN_DISTANCE, TWEEN_DURATION).SetEase(Ease.OutQuad));
                _sequence.Append(arrowTransform.DOLocalMoveX(0, TWEEN_DURATION).SetEase(Ease.InQuad));
                _sequence.Pause();
                _sequence.SetAutoKill(false);
                _sequence.SetLoops(-1);
            }

            arrowOutTransform.localPosition = _position;
            arrowOutTransform.localRotation = Quaternion.Euler(0, 0, _arrowAngle);

            // Resets the inner arrow to the pivot before playing, after the outer transform has
            // been moved and rotated.
            arrowTransform.localPosition = Vector3.zero;

            _sequence.Play();
        }

        /// <summary>The looping sequence is never auto-killed, so it is killed with the widget.</summary>
        void OnDestroy()
        {
            if (_sequence != null)
            {
                _sequence.Kill();
            }
        }
    }
}
