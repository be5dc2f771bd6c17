/*
 * Runs one airport transport vehicle. On Start it subscribes to its animator binder and picks a
 * random terminal and landing area, writing each as a one-based position into animator integers.
 * Binder events then move passengers through AirportSystem.Passengers, using zero-based indexes
 * derived from those positions. Each finished task picks new targets, and RandomizeAnimation jumps
 * the animator to a random route and time.
 */
using Zaltanix.Airport.LandingAreas;
using zaltanix.idlecats;
using UnityEngine;
using Zenject;

namespace Zaltanix.Airport.Transport {
    public class TransportVehicleController : VehicleController {
        [SerializeField]
        private TransportVehicleAnimatorBinder _animatorBinder;

        [HideInInspector]
        public int Level;
        
        [Inject]
        public AirportSystem AirportSystem { get; private set; }

        /// <summary>
        /// Positions are one-based, so position 2 gives index 1 and position 0 gives -1.
        /// </summary>
        public int SelectedTerminalIndex {
            get {
                return SelectedTerminalPosition - 1;
            }
        }

        public int SelectedLandingAreaIndex {
            get {
                return SelectedLandingAreaPosition - 1;
            }
        }

        /// <summary>
        /// Set only from the results of SelectRandomTerminal and SelectRandomLandingArea.
        /// </summary>
        public int SelectedTerminalPosition { get; private set; }
        public int SelectedLandingAreaPosition { get; private set; }
        
        /// <summary>
        /// Choices are made on Start so that drop and boarding events have a target, or none (0)
        /// while no terminal or landing area is there.
        /// </summary>
        protected void Start() {
            SubscribeToEvents();
            SelectedTerminalPosition = SelectRandomTerminal();
            SelectedLandingAreaPosition = SelectRandomLandingArea();
        }

        protected void OnDestroy() {
            UnSubscribeToEvents();
        }

        public bool IsSubscribedToEvents { get; private set; } = false;
        /// <summary>
        /// Any earlier listeners are removed first, so repeated calls keep one registration per
        /// handler.
        /// </summary>
        public void SubscribeToEvents() {
            if (IsSubscribedToEvents) {
                UnSubscribeToEvents();
            }
            
            _animatorBinder.OnTaskFinished.AddListener(OnTaskFinished);
            _animatorBinder.OnGetPassengersFromTerminal.AddListener(OnGetPassengersFromTerminal);
            _animatorBinder.OnDropPassengersOnLandingArea.AddListener(OnDropPassengersOnLandingArea);
            _animatorBinder.OnGetPassengersFromLandingArea.AddListener(OnGetPassengersFromLandingArea);
            _animatorBinder.OnDropPassengersOnTerminal.AddListener(OnDropPassengersOnTerminal);

            IsSubscribedToEvents = true;
        }

        public void UnSubscribeToEvents() {
            if (!IsSubscribedToEvents) {
                return;
            }
            
            _animatorBinder.OnTaskFinished.RemoveListener(OnTaskFinished);
            _animatorBinder.OnGetPassengersFromTerminal.RemoveListener(OnGetPassengersFromTerminal);
            _animatorBinder.OnDropPassengersOnLandingArea.RemoveListener(OnDropPassengersOnLandingArea);
            _animatorBinder.OnGetPassengersFromLandingArea.RemoveListener(OnGetPassengersFromLandingArea);
            _animatorBinder.OnDropPassengersOnTerminal.RemoveListener(OnDropPassengersOnTerminal);
            
            IsSubscribedToEvents = false;
        }

        /// <summary>
        /// Adds 1 to AirportSystem's index and stores the result in the animator's Terminal
        /// integer, e.g. index 0 becomes terminal 1.
        /// </summary>
        public int SelectRandomTerminal() {
            var terminal = AirportSystem.RandomTerminalIndex() + 1;
            animator.SetInteger("Terminal", terminal);
            Debug.Log("#Vehicles# "+name + " selected terminal " + terminal);
            return terminal;
        }

        /// <summary>
        /// Same as SelectRandomTerminal, for the LandingArea animator integer.
        /// </summary>
        public int SelectRandomLandingArea() {
            var landingArea = AirportSystem.RandomLandingAreaIndex() + 1;
            animator.SetInteger("LandingArea", landingArea);
            Debug.Log("#Vehicles# "+name + " selected landing area " + landingArea);
            return landingArea;
        }

        /// <summary>
        /// Repicks targets, then starts a terminal route for a value below 0.3 and a landing-area
        /// route otherwise, at a random normalized time. For example, 0.25 with terminal 2 plays
        /// Vehicle@GoToTerminal2.
        /// </summary>
        public void RandomizeAnimation() {
            SelectedTerminalPosition = SelectRandomTerminal();
            SelectedLandingAreaPosition = SelectRandomLandingArea();

            var randomRouteSelector = UnityEngine.Random.Range(0f, 1f);
            var randomTime = UnityEngine.Random.Range(0f, 1f);

            if (randomRouteSelector < 0.3f) {
                animator.Play("Vehicle@GoToTerminal" + SelectedTerminalPosition, 0, randomTime);
            }
            else {
                animator.Play("Vehicle@GoToLandingArea" + SelectedLandingAreaPosition, 0, randomTime);
            }
        }

        /// <summary>
        /// Each finished route draws new targets for the next one.
        /// </summary>
        private void OnTaskFinished() {
            SelectedTerminalPosition = SelectRandomTerminal();
            SelectedLandingAreaPosition = SelectRandomLandingArea();
        }

        private void OnGetPassengersFromTerminal() {
            // Passes the zero-based index; the terminal moves only log.
            AirportSystem.Passengers.SendPassengersFromTerminalToTransport(this, SelectedTerminalIndex);
        }

        private void OnDropPassengersOnLandingArea() {
            // The airport level is copied first because PassengersSystem looks up the setup for
            // Level + 1.
            Level = AirportSystem.Level;
            // A null landing area is passed on, and PassengersSystem then returns false without
            // dropping.
            LandingAreaController landingArea = this.AirportSystem.LandingAreas.FindLandingArea(SelectedLandingAreaIndex);
            AirportSystem.Passengers.SendPassengersFromTransportToLandingArea(this, landingArea);
        }

        /// <summary>
        /// Boarding uses the same landing-area lookup and null handling as the drop.
        /// </summary>
        private void OnGetPassengersFromLandingArea() {
            LandingAreaController landingArea = this.AirportSystem.LandingAreas.FindLandingArea(SelectedLandingAreaIndex);
            AirportSystem.Passengers.SendPassengersFromLandingAreaToTransport(this, landingArea);
        }

        private void OnDropPassengersOnTerminal() {
            AirportSystem.Passengers.SendPassengersFromTransportToTerminal(this, SelectedTerminalIndex);
        }
    }
}
