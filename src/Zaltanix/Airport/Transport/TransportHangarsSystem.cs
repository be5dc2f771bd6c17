/*
 * Answers questions about transport hangars from a FarmModel: the unlocked count, maximum count
 * and maximum level, each hangar's level, and upgrades. The static methods take the model as an
 * argument. The instance properties pass the model stored by AssociateWith, so they need that call
 * first.
 */
using zaltanix.idlecats;
using UnityEngine;

namespace Zaltanix.Airport.Transport {
    public class TransportHangarsSystem : MonoBehaviour {
        public TransportHangarsSystem() {
        }
        protected FarmModel Model { get; private set; }
        public void AssociateWith(FarmModel model) {
            Model = model;
            Refresh();
        }

        public void Refresh() {
            
        }
        
        public int UnlockedTransportHangarsAmount {
            get {
                return CalculateUnlockedTransportHangars(Model);
            }
        }

        public int MaxTransportHangars {
            get {
                return CalculateMaxTransportHangars(Model);
            }
        }
        
        public int MaxTransportHangarLevel {
            get {
                return CalculateTransportHangarMaxLevel(Model);
            }
        }

        public static int CalculateUnlockedTransportHangars(FarmModel model) {
            return model.GetNumVehicles();
        }
        
        public static int CalculateMaxTransportHangars(FarmModel model) {
            return model.GetMaxVehicles();
        }

        

        /// <summary>
        /// vehicle_prices holds one price list per level, so a length of 5 gives a max level of 4.
        /// </summary>
        public static int CalculateTransportHangarMaxLevel(FarmModel model) {
            return model.staticModel.vehicle_prices.Length - 1;
        }

        
        /// <summary>
        /// Returns -1 for a negative index or for one at or past the unlocked count, e.g. with 3
        /// vehicles index 3 gives -1. Otherwise it returns the model's stored level.
        /// </summary>
        public static int GetTransportHangarLevel(FarmModel model, int hangarIndex) {
            if (hangarIndex < 0) {
                return -1;
            }

            var unlockedHangars = CalculateUnlockedTransportHangars(model);
            if (hangarIndex >= unlockedHangars) {
                return -1;
            }
            
            return model.GetVehicleLevel(hangarIndex);
        }

        public static bool IsTransportHangarUnlocked(FarmModel model, int hangarIndex) {
            var level = GetTransportHangarLevel(model, hangarIndex);
            // Levels below 1, including the -1 for an out-of-range index, count as locked.
            if (level < 1) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Raises an unlocked hangar by one level up to the cap, e.g. with a cap of 4 a hangar at
        /// level 3 goes to 4, and one at 4 returns false.
        /// </summary>
        public static bool UpgradeTransportHangar(FarmModel model, int hangarIndex) {
            if (!IsTransportHangarUnlocked(model, hangarIndex)) {
                return false;
            }
            
            var level = GetTransportHangarLevel(model, hangarIndex);
            var levelCap = CalculateTransportHangarMaxLevel(model);
            
            if (level < 0) {
                return false;
            }

            if (level >= levelCap) {
                return false;
            }
            
            // The new level is written straight into dynamicModel.vehicleLevels.
            model.dynamicModel.vehicleLevels[hangarIndex] = level + 1;
            return true;
        }
    }
}
