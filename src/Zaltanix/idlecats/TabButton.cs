/*
 * Tab for one farm. SetFarmModel must come before Show, which sets the frame color, a flat icon
 * and, when a label exists, a localized farm type name, all chosen by the farm's type_index. Hide
 * clears the model.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats
{
	public class TabButton : RadioButton
	{
		[Inject] private GameStaticModel _gameStaticModel;
		[Inject] private ColorLibrary _colorLibrary;
		[Inject] private IAssetProvider _assetProvider;

		public Image frame;
		public IdleCatsButtonTween buttonTween;

		public FarmModel farmModel { get; private set; }

		private static Color[] _frameColors;
		private static bool _isStaticInitialized;
		
		public void SetFarmModel(FarmModel newFarmModel)
		{
			farmModel = newFarmModel;
		}

		public void Show()
		{
			gameObject.SetActive(true);

			if (!_isStaticInitialized)
			{
				// One color per static farm under keys tab0, tab1 and so on, e.g. 3 farms give
				// tab0 to tab2; type_index must stay below the farm count read at the first Show.
				int numFarms = _gameStaticModel.farms.Count;
				_frameColors = new Color[numFarms];

				for (int i = 0; i < numFarms; i++)
				{
					_frameColors[i] = _colorLibrary.GetAssociatedColor("tab" + i);
				}

				_isStaticInitialized = true;
			}

			int farmIndex = farmModel.staticModel.type_index;
			Color farmColor = _frameColors[farmIndex];
			frame.color = farmColor;
			buttonTween.SetOriginalColor(farmColor);
			buttonTween.frame.transform.localScale = Vector3.one;

			icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(farmModel.staticModel.icon + "_flat");

			if (label != null)
			{
				label.text = Language.Get("FARM_TYPE_" + farmIndex, "FARMS");
			}
		}

		public void Hide()
		{
			farmModel = null;
			gameObject.SetActive(false);
		}
	}
}
