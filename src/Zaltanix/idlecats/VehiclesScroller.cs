/*
 * Feeds VehicleCellView cells to an EnhancedScroller for a farm's vehicle slots. SetFarmModel and
 * SetClickCallback must come before Show. Show registers this object as the scroller's delegate,
 * reads the slot count and reloads. Each visible cell is injected once, bound to the farm and
 * callback, and shown. Every frame the visible cells re-check their upgrade buttons, and after an
 * upgrade RefreshPrices updates only the cells it affects.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using Zenject;
using zaltanix.injection;

namespace zaltanix.idlecats
{
    public class VehiclesScroller : MonoBehaviour, IEnhancedScrollerDelegate
    {
        // Main interface of VehiclesScroller and Upper Menu. Act out of scroller.
        public EnhancedScroller enhancedScroller;
        public VehicleCellView cellViewPrefab;

        private VehicleCellView.OnVehicleCellViewClick _clickCallback;
        private int _maxVehicles;

        public FarmModel farmModel 
        {
            get;
            private set;
        }
        
        public void SetClickCallback(VehicleCellView.OnVehicleCellViewClick clickCallback) 
        {
            _clickCallback = clickCallback;
        }

        public void SetFarmModel(FarmModel newFarmModel)
        {
            farmModel = newFarmModel;
        }

        public void Show()
        {
            gameObject.SetActive(true);
            enhancedScroller.Delegate = this;
            
            // Read before ReloadData, because GetNumberOfCells returns this value during the
            // reload.
            _maxVehicles = farmModel.GetMaxVehicles();
            enhancedScroller.ReloadData();
        }
        
        public void Hide()
        {
            gameObject.SetActive(false);

            _clickCallback = null;
            farmModel = null;
        }

        public void RefreshPrices(int vehicleLevel, int upgradedDataIndex)
        {
            // The slot after the upgraded one gets a full Refresh. Other cells at the same level
            // only reprice, since their price depends on the count at that level. Example:
            // upgrading index 2 refreshes the cell with dataIndex 3.
            int nextDataIndex = upgradedDataIndex + 1;

            for (int i = 0; i < enhancedScroller.activeCellViews.Count ; i++ ) {
                VehicleCellView cellView = (VehicleCellView) enhancedScroller.activeCellViews[i];
                if ( cellView.dataIndex == nextDataIndex ) {
                    cellView.Refresh();
                } else if (cellView.vehicleLevel == vehicleLevel) {
                    cellView.RefreshPrice();
                }
            }
        }

        private void Update()
        {
            // Hide clears the farm model, which stops the per-frame button checks.
            if (farmModel == null)
            {
                return;
            }

            int count = enhancedScroller.activeCellViews.Count;

            for (int i = 0; i < count; i++)
            {
                VehicleCellView cellView = (VehicleCellView)enhancedScroller.activeCellViews[i];
                cellView.RefreshButton();
            }
        }

        #region IEnhancedScrollerDelegate
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return _maxVehicles;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every cell has the same height.
            return 212.78f;
        }

        public IEnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var cellView = scroller.GetCellView(cellViewPrefab) as VehicleCellView;

            // Each pooled cell view is injected only once. While the container is null the cell
            // stays uninjected and is tried again on its next use.
            if (!cellView.isInjected && InjectionSystem.Zenject != null)
            {
                InjectionSystem.Zenject.InjectGameObject(cellView.gameObject);
                cellView.isInjected = true;
            }

            // The name only labels the cell object in the hierarchy by its data index.
            cellView.name = "Cell " + dataIndex;
            cellView.dataIndex = dataIndex;
            cellView.cellIndex = cellIndex;

            cellView.SetFarmModel(farmModel);
            cellView.SetClickCallback(_clickCallback);
            cellView.Show();
            
            return cellView;
        }
        #endregion
    }
}
