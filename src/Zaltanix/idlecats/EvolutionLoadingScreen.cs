/*
 * Shows the icon and name of a farm's current evolution level while it loads. SetFarmModel must be
 * called before the in animation, and the model is cleared on the way out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Zenject;

using zaltanix.ui;
using Zaltanix.Core.Game.AssetsProviders;

namespace zaltanix.idlecats
{
	public class EvolutionLoadingScreen : PopupMenu
	{
		public Image icon;
		public TextMeshProUGUI fruitNameLabel;
		
		[Inject] IAssetProvider _assetProvider;
	
		FarmModel _farmModel;
	
		public void SetFarmModel(FarmModel farmModel)
		{
			_farmModel = farmModel;
		}
		
		public void OnInAnimationStart()
		{
			int fruitIndex = _farmModel.staticModel.type_index;
			// For a static icon "x" at level 2 the sprite is "x_evolution_2", and a type_index of
			// 3 gives the name key "FRUIT_3_2".
			string iconSpriteName = _farmModel.staticModel.icon + "_evolution_" + _farmModel.dynamicModel.level;
			icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(iconSpriteName);
			string fruitNameKey = "FRUIT_" + fruitIndex + "_" + _farmModel.dynamicModel.level;
			fruitNameLabel.text = Language.Get(fruitNameKey, "FRUITS");
		}
		
		public void OnOutAnimationStart()
		{
			_farmModel = null;
		}
		
		public override void OnPopupBackgroundClick() {}
		
		public override void OnNativeBackButtonClick() 
		{
			NativeBackButtonController.ShowQuitAlert();
		}
	}
}
