/*
 * Shows a fruit entry in either an enabled or a disabled look. The disabled look swaps the icon's
 * material for the game controller's greyscale UI material and tints the name, the plants icon,
 * the plants label and the bar background with one library colour. The enabled look restores the
 * originals. Those originals are captured on the first Show: the colours go into static fields
 * from whichever instance shows first, and the icon material is stored per instance. Switching the
 * look before the first Show therefore assigns default colours and an unset material.
 */
using Zaltanix.Core.Game.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;

namespace zaltanix.idlecats {
    public class ChallengeFruitWidget : MonoBehaviour {
        public Image icon;
        public TextMeshProUGUI nameLabel;
        public Slider progressBar;
        public Image plantsIcon;
        public TextMeshProUGUI plantsLabel;
        public Image progressBarBackground;

        [Inject]
        private GameController _gameController;

        [Inject]
        private ColorLibrary _colorLibrary;

        /// <summary>
        /// Records which of SetAsEnabled or SetAsDisabled ran last, not what the widget looks like
        /// at first.
        /// </summary>
        public bool isShownAsEnabled {
            get;
            private set;
        }

        private static Color _disabledColor;
        private static Color _originalNameLabelColor;
        private static Color _originalPlantsIconColor;
        private static Color _originalPlantsLabelColor;
        private static Color _originalProgressBarBackgroundColor;
        private static bool _isStaticInitialized;

        /// <summary>
        /// Stored per instance because each icon may start with its own material, unlike the shared
        /// colours.
        /// </summary>
        private Material _originalUiMaterial;
        private bool _isInitialized;

        public void SetAsEnabled() {
            isShownAsEnabled = true;
            icon.material = _originalUiMaterial;
            nameLabel.color = _originalNameLabelColor;
            plantsIcon.color = _originalPlantsIconColor;
            plantsLabel.color = _originalPlantsLabelColor;
            progressBarBackground.color = _originalProgressBarBackgroundColor;
        }

        public void SetAsDisabled() {
            isShownAsEnabled = false;
            Material grayscaleMaterial = _gameController.greyscaleUiMaterial;
            icon.material = grayscaleMaterial;
            nameLabel.color = _disabledColor;
            plantsIcon.color = _disabledColor;
            plantsLabel.color = _disabledColor;
            progressBarBackground.color = _disabledColor;
        }

        public void Show() {
            gameObject.SetActive(true);
            // The static colours come from the first instance to show. Every later instance
            // restores to those colours rather than to its own.
            if (!_isStaticInitialized) {
                _disabledColor = _colorLibrary.GetAssociatedColor("challengeFruitWidgetDisabled");
                _originalNameLabelColor = nameLabel.color;
                _originalPlantsIconColor = plantsIcon.color;
                _originalPlantsLabelColor = plantsLabel.color;
                _originalProgressBarBackgroundColor = progressBarBackground.color;

                _isStaticInitialized = true;
            }

            // The material is captured once per instance. If a disabled widget is shown for the
            // first time, the greyscale material would be stored as its original.
            if (!_isInitialized) {
                _originalUiMaterial = icon.material;

                _isInitialized = true;
            }
        }

        public void Hide() {
            gameObject.SetActive(false);
        }

    }
}
