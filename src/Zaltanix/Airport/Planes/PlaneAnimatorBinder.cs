/*
 * Relays animation calls to UnityEvents: each public method raises one matching event.
 * PlaneController adds and removes its handlers on these events for passenger drop and boarding,
 * take-off and landing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Zaltanix.Airport.Planes {
    public class PlaneAnimatorBinder : MonoBehaviour {
        
        /// <summary>
        /// An event with no listener does nothing when raised.
        /// </summary>
        public UnityEvent OnDropPassengers;
        public UnityEvent OnBoardPassengers;
        public UnityEvent OnTakeOffStarted;
        public UnityEvent OnTakeOffFinished;
        public UnityEvent OnLandingStarted;
        public UnityEvent OnLandingFinished;

        public void DropPassengers() {
            OnDropPassengers.Invoke();
        }

        public void BoardPassengers() {
            OnBoardPassengers.Invoke();
        }

        public void StartTakeOff() {
            OnTakeOffStarted.Invoke();
        }

        public void FinishTakeOff() {
            OnTakeOffFinished.Invoke();
        }

        public void StartLanding() {
            OnLandingStarted.Invoke();
        }

        public void FinishLanding() {
            OnLandingFinished.Invoke();
        }
    }
}
