/*
 * Relays animation calls to UnityEvents for a transport vehicle: each public method raises one
 * event. TransportVehicleController listens for task end and for passenger pickup and drop at
 * terminals and landing areas.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Zaltanix.Airport.Transport {
    public class TransportVehicleAnimatorBinder : MonoBehaviour {
        /// <summary>
        /// Raised at the end of a route; the controller then picks new targets.
        /// </summary>
        public UnityEvent OnTaskFinished;
        public UnityEvent OnGetPassengersFromTerminal;
        public UnityEvent OnDropPassengersOnLandingArea;
        public UnityEvent OnGetPassengersFromLandingArea;
        public UnityEvent OnDropPassengersOnTerminal;
    
        // Called by Animation activity
        public void FinishTask() {
            OnTaskFinished.Invoke();
        }

        public void GetPassengersFromTerminal() {
            OnGetPassengersFromTerminal.Invoke();
        }

        public void DropPassengersOnLandingArea() {
            OnDropPassengersOnLandingArea.Invoke();
        }

        public void GetPassengersFromLandingArea() {
            OnGetPassengersFromLandingArea.Invoke();
        }

        public void DropPassengersOnTerminal() {
            OnDropPassengersOnTerminal.Invoke();
        }
    }
}
