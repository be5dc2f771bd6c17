/*
 * Appear and Disappear each start a DOTween sequence that waits one second and then invokes the
 * optional callback; neither changes the object itself.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Zaltanix._Scripts.Airport.Passengers {
    public class PassengersView : MonoBehaviour
    {   

        public void Appear(Action onFinished = null) {
            var tween = DOTween.Sequence();
            tween.AppendInterval(1f);
            tween.AppendCallback(() => { onFinished?.Invoke(); });
        }
        
        public void Disappear(Action onFinished = null) {
            var tween = DOTween.Sequence();
            tween.AppendInterval(1f);
            tween.AppendCallback(() => { onFinished?.Invoke(); });
        }
    }
}
