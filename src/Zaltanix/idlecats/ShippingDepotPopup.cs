/*
 * Shows the shipping depot of one farm: its vehicle count against the maximum, vehicle capacity
 * per minute, a utilization bar and a scroller of vehicles that can be upgraded. SetFarmModel must
 * run before the in-animation starts, because Refresh reads the farm model. The out-animation
 * clears the model, which stops the per-frame bar update in Update. A vehicle click spends money
 * and raises that vehicle's level in the farm's dynamic model. It then refreshes the map, the farm
 * capacity, the cell and the labels, and updates transport-capacity quest progress.
 */
using System.Diagnostics.CodeAnalysis;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Zenject;

namespace zaltanix.idlecats
{
	public class ShippingDepotPopup : IdleCatsBasicPopup {
		public TextMeshProUGUI title;

		public Image maxCapacityIcon;
		public TextMeshProUGUI maxCapacityLabel;
		public CapacityBar utilizationBar;

		public Image topFrame;
		public InfoWidget infoWidget;

		public VehiclesScroller vehiclesScroller;
		
		[Inject]
		private GameController _gameController;
		
		[Inject]
		private CharacterSystem _characterSystem;
		
		[Inject]
		private FarmSystem _farmSystem;
		
		[Inject]
		private MapSystem _mapSystem;

		[Inject]
		private Zaltanix.Core.Game.AssetsProviders.IAssetProvider _assetProvider;

		public void SetFarmModel(FarmModel newFarmModel) {
			farmModel = newFarmModel;
		}
		
		public void OnInAnimationStart() {
			this.utilizationBar.Show();
			// The click callback is wired before Refresh so that clicks on scroller cells reach
			// OnVehicleCellViewClick.
			this.vehiclesScroller.SetClickCallback(this.OnVehicleCellViewClick);

			this.Refresh();
		}

		private void Refresh() {
			this.RefreshMaxCapacity();

			this.vehiclesScroller.SetFarmModel(this.farmModel);
			this.vehiclesScroller.Show();

			this.infoWidget.HideNow();
		}
		
		public void OnOutAnimationStart() {
			// A null model makes Update skip the bar refresh while the popup closes.
			this.farmModel = null;
			this.infoWidget.Hide();
		}
		
		public void OnOutAnimationFinish() {
			this.vehiclesScroller.Hide();
		}
		
		public FarmModel farmModel { get; private set; }

		private void RefreshMaxCapacity() {
			int numVehicles = farmModel.GetNumVehicles();
			int maxVehicles = farmModel.GetMaxVehicles();

			this.title.text =
				Language.Get("UI_SHIPPING_DEPOT_POPUP_TITLE", "UI") + " " +
				numVehicles + "/" + maxVehicles;

			string unitName;
			string qty = farmModel.vehicleCapacity.ToNoDecimalsPerMinuteUnit(out unitName);
			this.maxCapacityLabel.text = qty + " " + unitName;
			this.RefreshUtilizationBar();
		}

		private void RefreshUtilizationBar() {
			// The fill is fruitsProduced divided by vehicleCapacity, computed before the float
			// cast; for example, 30 over 60 gives 0.5.
			this.utilizationBar.SetValue((float)(this.farmModel.dynamicModel.fruitsProduced / farmModel.vehicleCapacity));
		}

		private void Update() {
			if(this.farmModel == null) return;
			this.RefreshUtilizationBar();
		}

		public void OnVehicleCellViewClick(VehicleCellView vehicleCellView) {
			GameModel gameModel = _gameController.model;

			if(gameModel.currentMoney < vehicleCellView.price) {
				//do nothing
				return;
			}

			FarmDynamicModel farmDynamicModel = this.farmModel.dynamicModel;
			// Pads vehicleLevels with -1 entries so the write below stays in range; with Count 2
			// and dataIndex 4, this appends entries 2, 3 and 4.
			while(farmDynamicModel.vehicleLevels.Count <= vehicleCellView.dataIndex) {
				farmDynamicModel.vehicleLevels.Add(-1);
			}
			// The old level comes from the cell, not from the list. The new level is the old one
			// plus 1, and RefreshPrices receives the old level.
			int currentLevel = vehicleCellView.vehicleLevel;
			farmDynamicModel.vehicleLevels[vehicleCellView.dataIndex] = currentLevel + 1;

			gameModel.currentMoney -= vehicleCellView.price;

			_mapSystem.RefreshMapShippingDepot(farmModel, vehicleCellView.dataIndex);
			// RefreshMaxCapacity and the quest progress below both read farmModel.vehicleCapacity,
			// so they run after this farm-system call.
			_farmSystem.RefreshVehicleCapacity(farmModel);

			vehicleCellView.Refresh();
			vehicleCellView.ShowUpgradeFx();
			vehiclesScroller.RefreshPrices(currentLevel, vehicleCellView.dataIndex);
			this.RefreshMaxCapacity();

			_gameController.SetQuestProgress(LocalQuestModel.eType.TRANSPORT_CAPACITY, farmModel.vehicleCapacity);

			var airportSystem = _farmSystem as Zaltanix.Airport.AirportSystem;
			airportSystem.LandingAreas.Refresh();
		}

		public void OnMaxCapacityInfoButtonClick() {
			infoWidget.Show();
		}

		/// <summary>
		/// Switching tabs swaps in the farm held by the tab button and redraws the popup for it.
		/// </summary>
		private void OnTabButtonClick(RadioButton button) {
			TabButton tabButton = (TabButton)button;
			this.SetFarmModel(tabButton.farmModel);
			this.Refresh();
		}
	}
}
