/*
 * A scroller cell for one vehicle slot of a farm. It shows the slot either as a built vehicle with
 * level, capacity and next-level gain, as the next slot that can be bought, or as an empty
 * placeholder. Show needs the farm model and dataIndex set first. It calls Refresh, which picks
 * the state, computes the price and resets the upgrade button. VehiclesScroller then calls
 * RefreshButton every frame to switch between enabled, disabled and completed as money changes.
 * Holding the upgrade button repeats the click callback every 0.1 s after half a second, and the
 * click that ends such a hold is ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using TMPro;
using System.Collections;

using Zenject;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;


namespace zaltanix.idlecats
{
    public class VehicleCellView : MonoBehaviour, IEnhancedScrollerCellView
    {
        public Image icon;

        public GameObject builtContainer;
        public GameObject emptyContainer;

        public TextMeshProUGUI nameLabel;
        public TextMeshProUGUI capacityLabel;
        public TextMeshProUGUI nextLevelCapacityLabel;
        public TextMeshProUGUI levelLabel;

        public BasicButton upgradeButton;
        public BasicButton disabledUpgradeButton;

        public GameObject completedIconObject;
        public GameObject emptyLabelObject;
        
        [Inject] private ColorLibrary _colorLibrary;
        [Inject] private GameController _gameController;
        [Inject] private IAssetProvider _assetProvider;

        /// <summary>
        /// Shared by all cells and read from ColorLibrary only on the first Show of any cell.
        /// </summary>
        private static Color _addIconColor;
        private static bool _isStaticInitialized = false;

        // Main interface of VehicleCellView and Manage Adapter. Act on scroller.
        public delegate void OnVehicleCellViewClick(VehicleCellView vehicleCellView);

        private OnVehicleCellViewClick _clickCallback;
        /// <summary>
        /// Remembered so RefreshButton toggles objects only when the state actually changes.
        /// </summary>
        private eButtonState _buttonState;
        private int _vehicleMaxLevel;
        /// <summary>
        /// Counts down the half-second hold delay. A value at or below zero means repeated upgrades
        /// have begun, which OnUpgradeButtonClick checks.
        /// </summary>
        private float _holdTimeLeft;
        private Coroutine _refreshButtonHoldCoroutine;
        /// <summary>
        /// Set when the pointer leaves the button. A click is then ignored until the next press
        /// clears it.
        /// </summary>
        private bool _hasExitButton;

        #region IEnhancedScrollerCellView
        public string cellIdentifier
        {
            get;
            set;
        }

        public int cellIndex
        {
            get;
            set;
        }

        public int dataIndex
        {
            get;
            set;
        }

        public bool active
        {
            get;
            set;
        }
        #endregion
        
        public bool isInjected
        {
            get;
            set;
        }

        public FarmModel farmModel 
        {
            get;
            private set;
        }

        public double price
        {
            get;
            private set;
        }

        public int vehicleLevel
        {
            get;
            private set;
        }
        
        public void SetFarmModel(FarmModel newFarmModel) 
        {
            farmModel = newFarmModel;
        }

        public void SetClickCallback(OnVehicleCellViewClick clickCallback) 
        {
            _clickCallback = clickCallback;
        }

        public void Show() 
        {
            gameObject.SetActive(true);
            
            _hasExitButton = false;
            
            // Any hold still running from this cell's previous use is stopped before it is
            // refreshed.
            StopRefreshButtonHold();

            if (!_isStaticInitialized)
            {
                _isStaticInitialized = true;
                _addIconColor = _colorLibrary.GetAssociatedColor("addCropIcon");
            }

            Refresh();
        }


        public void Refresh()
        {
            // A level is an index into vehicle_max_fruits, and the maximum level is its last
            // index: 5 entries give a max level of 4.
            vehicleLevel = farmModel.GetVehicleLevel(dataIndex);
            _vehicleMaxLevel = farmModel.staticModel.vehicle_max_fruits.Length - 1;

            FarmStaticModel farmStaticModel = farmModel.staticModel;

            // built state
            if (vehicleLevel >= 0)
            {
                builtContainer.SetActive(true);
                emptyContainer.SetActive(true);
                emptyLabelObject.SetActive(false);

                // The displayed level is one-based, so index 0 shows "1".
                levelLabel.text = (vehicleLevel + 1).ToString();
                
                icon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_transport_" + (vehicleLevel + 1), false, CleanType.ON_EXIT_SCENE);
                icon.color = Color.white;
                icon.SetNativeSize();

                double capacity = farmStaticModel.vehicle_max_fruits[vehicleLevel];
                string capacityUnit;
                capacityLabel.text = string.Format(Language.Get("UI_VEHICLE_WIDGET_CAPACITY", "UI"), capacity.ToNoDecimalsPerMinuteUnit(out capacityUnit) + capacityUnit);

                // The next-level label shows the gain rather than the total. Example: capacities
                // 10 and 25 show 15.
                if (vehicleLevel < _vehicleMaxLevel)
                {
                    double nextCapacity = farmStaticModel.vehicle_max_fruits[vehicleLevel + 1];
                    double capacityIncrement = nextCapacity - capacity;
                    string unit;
                    nextLevelCapacityLabel.text = string.Format(Language.Get("UI_VEHICLE_WIDGET_NEXT_LEVEL_CAPACITY", "UI"), capacityIncrement.ToNoDecimalsPerMinuteUnit(out unit) + unit);
                }
                else
                {
                    nextLevelCapacityLabel.text = string.Empty;
                }
            }
            // empty state, but not last empty
            else if (dataIndex == farmModel.GetNumVehicles())
            {
                builtContainer.SetActive(false);
                emptyContainer.SetActive(true);
                emptyLabelObject.SetActive(false);

                icon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_add", false, CleanType.ON_EXIT_SCENE);
                icon.color = _addIconColor;
                icon.SetNativeSize();

                double capacity = farmStaticModel.vehicle_max_fruits[vehicleLevel + 1];
                string capacityUnit;
                capacityLabel.text = string.Format(Language.Get("UI_VEHICLE_WIDGET_CAPACITY", "UI"), capacity.ToShortUnit(out capacityUnit) + capacityUnit);
            }
            // empty state
            else
            {
                builtContainer.SetActive(false);
                emptyContainer.SetActive(false);
                emptyLabelObject.SetActive(true);
            }
            
            // The name key is built from vehicleLevel + 1 in every state, including both empty
            // ones.
            nameLabel.text = Language.Get("VEHICLE_" + (vehicleLevel + 1), "VEHICLES");

            RefreshPrice();

            // Resetting to NONE makes RefreshButton reapply every button object, including hiding
            // the completed icon.
            _buttonState = eButtonState.NONE;
            RefreshButton();
        }

        public void Hide() 
        {
            gameObject.SetActive(false);
        }

        public void RefreshCellView() 
        {

        }

        void OnDisable() 
        {
            farmModel = null;
            _clickCallback = null;
            // The handle is cleared without StopCoroutine, because Unity already stops a
            // component's coroutines when it is disabled.
            _refreshButtonHoldCoroutine = null;
        }

        public void RefreshPrice()
        {
            // Price is recomputed only below the max level. At the max level it keeps its previous
            // value and the button is hidden anyway.
            if ( vehicleLevel < _vehicleMaxLevel ) {
                FarmStaticModel farmStaticModel = farmModel.staticModel;
                // vehicle_prices is indexed by target level, then by how many vehicles already sit
                // at that level. The multiplier is a discount fraction: 1000 with 0.1 gives 900.
                double[] prices = farmStaticModel.vehicle_prices[vehicleLevel + 1];
                int vehiclesAtLevel = farmModel.GetNumVehiclesAtLevel(vehicleLevel + 1);
                price = prices[vehiclesAtLevel];

                price -= price * farmModel.vehicleCostMultiplier;
                    
                string unit;
                string result = price.ToShortUnit(out unit);
                // The unit is appended after a space only when ToShortUnit returns one.
                if ( !string.IsNullOrEmpty(unit) ) {
                    result += " " + unit;
                }

                upgradeButton.label.text = result;
                disabledUpgradeButton.label.text = upgradeButton.label.text;
            }
        }

        public void RefreshButton()
        {
            // COMPLETED sticks until Refresh resets the state to NONE.
            if ( _buttonState == eButtonState.COMPLETED ) {
                return;
            }

            if ( vehicleLevel >= _vehicleMaxLevel ) {
                _buttonState = eButtonState.COMPLETED;
                disabledUpgradeButton.gameObject.SetActive(false);
                upgradeButton.gameObject.SetActive(false);
                completedIconObject.SetActive(true);

                return;
            }

            // The completed icon is hidden only on the first pass after a reset, not on every
            // frame.
            if ( _buttonState == eButtonState.NONE )  {
                completedIconObject.SetActive(false);
            }
            
            GameModel gameModel = _gameController.model;
            // Compares the farm's money with the cached price, so the price must be refreshed
            // after each purchase for the button to be right.
            if ( gameModel.currentMoney < price ) {
                if ( _buttonState != eButtonState.DISABLED ) {
                    _buttonState = eButtonState.DISABLED;
                    disabledUpgradeButton.gameObject.SetActive(true);
                    upgradeButton.gameObject.SetActive(false);
                }
            } else {
                if ( _buttonState != eButtonState.ENABLED ) {
                    _buttonState = eButtonState.ENABLED;
                    disabledUpgradeButton.gameObject.SetActive(false);
                    upgradeButton.gameObject.SetActive(true);
                }
            }
        }

        public void OnButtonPointerDown()
        {
            _hasExitButton = false;
            _refreshButtonHoldCoroutine = StartCoroutine(RefreshButtonHold());
        }

        /// <summary>
        /// Stops the repeat buying but keeps the handle: the click that follows reads it.
        /// </summary>
        public void OnButtonPointerUp()
        {
            // Stops the repeat buying but keeps the handle: the click that follows reads it.
            if (_refreshButtonHoldCoroutine != null)
            {
                StopCoroutine(_refreshButtonHoldCoroutine);
            }
        }

        public void OnButtonPointerExit()
        {
            _hasExitButton = true;
            StopRefreshButtonHold();
        }

        private IEnumerator RefreshButtonHold()
        {
            // Waits half a second of frame time. The loop ends once the counter drops below zero.
            _holdTimeLeft = 0.5f;

            while (_holdTimeLeft >= 0)
            {
                yield return null;
                _holdTimeLeft -= Time.deltaTime;
            }

            // Repeats while the button is enabled. When money runs short, the per-frame
            // RefreshButton switches it to DISABLED and the loop ends.
            while (_buttonState == eButtonState.ENABLED)
            {
                Upgrade();
                yield return new WaitForSeconds(0.1f);
            }
        }

        private void StopRefreshButtonHold()
        {
            if (_refreshButtonHoldCoroutine != null)
            {
                StopCoroutine(_refreshButtonHoldCoroutine);
                _refreshButtonHoldCoroutine = null;
            }
        }

        public void OnUpgradeButtonClick()
        {
            // A click is ignored when repeating already began, because pointer-up keeps the handle
            // and holdTimeLeft is at or below zero, or when the pointer left the button. Example:
            // releasing after 0.3 s leaves 0.2, so one upgrade happens here.
            if ((_refreshButtonHoldCoroutine != null && _holdTimeLeft <= 0) || _hasExitButton)
            {
                return;
            }

            StopRefreshButtonHold();
            Upgrade();
        }
        
        /// <summary>
        /// The cell does not change the model itself. The owner of the callback performs the
        /// upgrade.
        /// </summary>
        private void Upgrade()
        {
            if ( _clickCallback != null ) {
                _clickCallback(this);
            }
        }

        public void ShowUpgradeFx()
        {
            // A pooled particle is parented to this cell and placed at the upgrade button's local
            // position with unit scale and no rotation.
            UIPooledParticle pooledParticle = WidgetPool.instance.getObject("FX_UpgradeButton", true).GetComponent<UIPooledParticle>();
            Transform fx = pooledParticle.transform;
            fx.SetParent(transform);
            fx.localPosition = upgradeButton.transform.localPosition;
            fx.localScale = Vector3.one;
            fx.rotation = Quaternion.identity;
            
            pooledParticle.effect.Play();
        }

        public enum eButtonState
        {
            NONE,
            ENABLED,
            DISABLED,
            COMPLETED
        }
    }
}
