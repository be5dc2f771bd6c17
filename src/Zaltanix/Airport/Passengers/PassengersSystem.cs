/*
 * Turns transport, plane and landing-area events into passenger moves. Vehicles and planes call
 * the Send methods from their animation handlers, and each method logs the move. For landing areas
 * the work is then handed to the LandingAreaController. Drops look up a LevelSetup for one level
 * above the vehicle or landing area, while terminal moves only log. The FarmModel given to
 * AssociateWith is kept but not read here.
 */
using Zaltanix.Airport.LandingAreas;
using Zaltanix.Airport.Planes;
using Zaltanix.Airport.Transport;
using zaltanix.idlecats;
using UnityEngine;
using Zenject;

namespace Zaltanix.Airport.Passengers {
    public class PassengersSystem : MonoBehaviour {

        /// <summary>
        /// Pairs a level number with a passengers prefab path; the array is filled in the
        /// inspector.
        /// </summary>
        [System.Serializable]
        public struct LevelSetup {
            public int Level;
            public string PassengersPrefabPath;
        }

        [SerializeField]
        private LevelSetup[] _levels;

        /// <summary>
        /// Linear search over _levels that returns the first entry whose Level matches. With no
        /// match it returns the default struct, which has Level 0 and a null PassengersPrefabPath.
        /// </summary>
        private LevelSetup FindLevelSetup(int level) {
            foreach (LevelSetup levelSetup in _levels) {
                if (levelSetup.Level == level) {
                    return levelSetup;
                }
            }

            return default;
        }

        protected FarmModel Model { get; private set; }
        public void AssociateWith(FarmModel model) {
            Model = model;
            Refresh();
        }

        public void Refresh() {
            
        }
        
        //vehicle loads passengers from terminal
        public bool SendPassengersFromTerminalToTransport(TransportVehicleController vehicle, int terminalIndex) {
            // The index is zero-based, so the log shows the one-based position; index 0 reads as
            // terminal 1.
            UnityEngine.Debug.Log("#Transport# Boarding passengers from terminal " + (terminalIndex + 1) + " to transport " + vehicle.name);
            return true;
        }

        //vehicle drops passengers inside terminal
        public bool SendPassengersFromTransportToTerminal(TransportVehicleController vehicle, int terminalIndex) {
            UnityEngine.Debug.Log("#Transport# Dropping passengers from vehicle " + vehicle.name + " on terminal  " + (terminalIndex + 1));
            return true;
        }
        
        
        //vehicle drops passengers in landing area
        public bool SendPassengersFromTransportToLandingArea(TransportVehicleController vehicle, LandingAreaController landingArea) {
            // A vehicle that found no landing area unlocked has none to go to.
            if (landingArea == null) return false;
            UnityEngine.Debug.Log("#Landing Areas# Dropping passengers from vehicle "+ vehicle.name + " to landing area " + landingArea.name);
            // The lookup uses the level after the vehicle's, e.g. a vehicle Level of 2 fetches the
            // setup whose Level is 3.
            LevelSetup setup = FindLevelSetup(vehicle.Level+1);
            landingArea.DropPassengersFromTransport(setup);
            return true;
        }
        
        //vehicle loads passengers from landing area
        public bool SendPassengersFromLandingAreaToTransport(TransportVehicleController vehicle, LandingAreaController landingArea) {
            // A vehicle that found no landing area unlocked has none to go to.
            if (landingArea == null) return false;
            UnityEngine.Debug.Log("#Landing Areas# Boarding passengers from landing area "+ landingArea.name + " into transport " + vehicle.name);
            landingArea.BoardPassengersOnTransport(vehicle);
            return true;
        }

        //plane drops passengers on landing area
        public bool SendPassengersFromPlaneToLandingArea(PlaneController plane, LandingAreaController landingArea) {
            UnityEngine.Debug.Log("#Landing Areas# Dropping passengers from plane to landing area " + landingArea.name);
            // Same one-up lookup, keyed on the landing area's level instead of the plane's.
            LevelSetup setup = FindLevelSetup(landingArea.Level+1);
            landingArea.DropPassengersFromPlane(setup);
            return true;
        }
           
        //plane loads passengers
        public bool SendPassengersFromLandingAreaToPlane(PlaneController plane, LandingAreaController landingArea) {
            UnityEngine.Debug.Log("#Landing Areas# Boarding passengers from landing area " + landingArea.name + " into plane");
            landingArea.BoardPassengersOnPlane(plane);
            return true;
        }
    }   
}
