/*
 * Shop tab whose selection only changes color. Show loads the two frame colors once into statics,
 * then builds two paused sequences that each hold a single color callback; RadioButton replays
 * them on Select and Deselect. SetButtonColor updates both the frame and the button tween's
 * original color and resets the tween frame's scale.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using DG.Tweening;
using Zenject;

namespace zaltanix.idlecats
{
	public class ShopTabButton : RadioButton
	{
		[Inject] private GameStaticModel _gameStaticModel;
		[Inject] private ColorLibrary _colorLibrary;
		[Inject] private IAssetProvider _assetProvider;

		public UnityEngine.UI.Image frame;
		public IdleCatsButtonTween buttonTween;

		private static UnityEngine.Color _selectedFrameColor;
		private static UnityEngine.Color _deselectedFrameColor;
		private static bool _isStaticInitialized;

		public void Show()
		{
			gameObject.SetActive(true);

			if (!_isStaticInitialized)
			{
				_selectedFrameColor = _colorLibrary.GetAssociatedColor("shopTabSelected");
				_deselectedFrameColor = _colorLibrary.GetAssociatedColor("shopTabDeselected");
				_isStaticInitialized = true;
			}

			Sequence selectedSequence = DOTween.Sequence();
			selectedSequence.AppendCallback(delegate() { SetButtonColor(_selectedFrameColor); });
			selectedSequence.Pause();
			// Auto-kill is off because the sequence is restarted on every Select or Deselect, and
			// a killed tween could not be replayed.
			selectedSequence.SetAutoKill(false);
			SetSelectedTween(selectedSequence);

			Sequence deselectedSequence = DOTween.Sequence();
			deselectedSequence.AppendCallback(delegate() { SetButtonColor(_deselectedFrameColor); });
			deselectedSequence.Pause();
			deselectedSequence.SetAutoKill(false);
			SetDeselectedTween(deselectedSequence);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		private void SetButtonColor(UnityEngine.Color color)
		{
			frame.color = color;
			buttonTween.SetOriginalColor(color);
			buttonTween.frame.transform.localScale = UnityEngine.Vector3.one;
		}
	}
}
