/*
 * Lets the player buy and upgrade the crops of one farm. SetFarmModel must be called before the
 * popup animates in, because Refresh reads the model directly. The out animation clears the model,
 * which also stops the per-frame Update refresh. Each crop widget reports its clicks here, where
 * money is spent, the farm data is extended and the map, farm and sibling widgets are refreshed.
 * An optional tutorial arrow points at the second widget's upgrade button until that crop is
 * bought or the popup closes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Zenject;

using zaltanix.ui;

namespace zaltanix.idlecats
{
	public class CropPopup : IdleCatsBasicPopup 
	{
		public TextMeshProUGUI maxCapacityLabel;
		public CapacityBar utilizationBar;
		public CropWidget[] cropWidgets;
		public Image topFrame;
		public InfoWidget infoWidget;
		
		[Inject] GameController _gameController;
		[Inject] CharacterSystem _characterSystem;
		[Inject] FarmSystem _farmSystem;
		[Inject] MapSystem _mapSystem;
		[Inject] MenuProvider _menuProvider;
		
		bool _showTutorialArrow;
		
		public FarmModel farmModel {get; private set;}
		
		public void ShowTutorialArrow()
		{
			_showTutorialArrow = true;
		}
		
		public void HideTutorialArrow()
		{
			_showTutorialArrow = false;
		}
		
		public void SetFarmModel(FarmModel newFarmModel)
		{
			farmModel = newFarmModel;
		}

		public void OnInAnimationStart()
		{
			utilizationBar.Show();
			Refresh();
			
			if (_showTutorialArrow)
			{
				var tutorialArrow = _menuProvider.GetMenuNow<UITutorialArrowWidget>("UITutorialArrowWidget");
				// The arrow targets index 1, the same index whose purchase hides it in
				// OnCropWidgetClick.
				tutorialArrow.ShowArrow(cropWidgets[1].upgradeButton.transform, 180);
			}
		}
		void Refresh()
		{
			RefreshMaxCapacity();

			for (int i = 0; i < cropWidgets.Length; i++)
			{
				CropWidget cropWidget = cropWidgets[i];
				cropWidget.SetFarmModel(farmModel);
				cropWidget.SetClickCallback(OnCropWidgetClick);
				cropWidget.SetIndex(i);
				cropWidget.Show();
			}
			
			infoWidget.HideNow();
		}
		
		public void OnOutAnimationStart()
		{
			farmModel = null;
			infoWidget.Hide();
			
			if (_showTutorialArrow)
			{
				var tutorialArrow = _menuProvider.GetMenuNow<UITutorialArrowWidget>("UITutorialArrowWidget");
				tutorialArrow.Hide();
			}
		}
		
		void RefreshMaxCapacity()
		{
			maxCapacityLabel.text = farmModel.maxPlants.ToDotSeparated("N0");
			RefreshUtilizationBar();
		}
		
		void RefreshUtilizationBar()
		{
			utilizationBar.SetValue((float) (farmModel.plants / farmModel.maxPlants));
		}
		
		void Update()
		{
			if (farmModel == null)
				return;
			
			RefreshUtilizationBar();
			
			for (int i = 0; i < cropWidgets.Length; i++)
			{
				CropWidget cropWidget = cropWidgets[i];
				cropWidget.RefreshButton();
			}
		}

		public void OnCropWidgetClick(CropWidget cropWidget)
		{
			// A click the player can't afford is ignored without any feedback.
			if (_gameController.model.currentMoney < cropWidget.price)
				return;
            FarmDynamicModel farmDynamicModel = farmModel.dynamicModel;
			
			// Pads the farm's lists up to the clicked index, adding -1 to cropLevels and -2 to
			// cropPlantModes. For example, index 2 with one stored level adds two entries to each
			// list.
			while (farmDynamicModel.cropLevels.Count <= cropWidget.index)
			{
				farmDynamicModel.cropLevels.Add(-1);
				farmModel.cropPlantModes.Add(-2);
			}
			
			int level = cropWidget.cropLevel;
			farmDynamicModel.cropLevels[cropWidget.index] =  level + 1;
			
			// A level of -1 means the crop was never bought, so characters are created only on
			// that first purchase.
			if (level == -1)
				_characterSystem.CreateCropCharacters(farmModel, cropWidget.index);
			
			_gameController.model.currentMoney -= cropWidget.price;
			
			_mapSystem.RefreshMapCrop(farmModel, cropWidget.index);
			_farmSystem.RefreshMaxPlants(farmModel);
			
			cropWidget.Refresh();
			cropWidget.ShowUpgradeFx();
			
			// After a purchase, only widgets still at the level the clicked crop just left have
			// their price recomputed.
			for (int i = 0; i < cropWidgets.Length; i++)
			{
				CropWidget widget = cropWidgets[i];
				if(widget.cropLevel == level)
					widget.RefreshPrice();
			}
			RefreshMaxCapacity();
			
			if (cropWidget.index == 1 && _showTutorialArrow)
			{
				var tutorialArrow = _menuProvider.GetMenuNow<UITutorialArrowWidget>("UITutorialArrowWidget");
				tutorialArrow.Hide();
			}
		}
		
		public void OnMaxCapacityInfoButtonClick()
		{
			infoWidget.Show();
		}
		
		void OnTabButtonClick(RadioButton button)
		{
			TabButton tabButton = (TabButton) button;
			SetFarmModel(tabButton.farmModel);
			Refresh();
		}
	}
}
