/*
 * Colours a slider's fill by how full it is. Values of 0.9 and above are red, values from 0.75 up
 * to 0.9 are yellow, and anything lower is green. The three colours are read from the colour
 * library into static fields on the first Show of any instance. Until then they hold default
 * colours.
 */
using Zaltanix.Core.Game.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats {
    public class CapacityBar : MonoBehaviour {
        public enum eMode {
            NONE,
            GREEN,
            YELLOW,
            RED
        }

        /// <summary>
        /// Shared by every CapacityBar, so the library is queried only once across all instances.
        /// </summary>
        private static bool _isStaticInitialized;
        private static Color _greenColor;
        private static Color _yellowColor;
        private static Color _redColor;

        public Slider progressBar;
        public Image fillSprite;

        /// <summary>
        /// The thresholds are inclusive lower bounds: 0.75 is yellow, 0.9 is red, and 0.8 stays
        /// yellow.
        /// </summary>
        private const float YELLOW_BAR_PERCENTAGE = 0.75f;
        private const float RED_BAR_PERCENTAGE = 0.9f;

        private eMode _mode;

        [Inject]
        private ColorLibrary _colorLibrary;

        /// <summary>
        /// The same value decides the colour and moves the slider, so it is expected on the scale
        /// used by the thresholds.
        /// </summary>
        public void SetValue(float value) {
            eMode newMode;
            Color newColor;
            // The red test comes first because any value of 0.9 or more also passes the yellow
            // test.
            if (value >= RED_BAR_PERCENTAGE) {
                newMode = eMode.RED;
                newColor = _redColor;
            }
            else if (value >= YELLOW_BAR_PERCENTAGE) {
                newMode = eMode.YELLOW;
                newColor = _yellowColor;
            }
            else {
                newMode = eMode.GREEN;
                newColor = _greenColor;
            }

            if (newMode != _mode) {
                fillSprite.color = newColor;
            }

            progressBar.value = value;
        }

        public void Show() {
            if (!_isStaticInitialized) {
                _isStaticInitialized = true;
                _greenColor = _colorLibrary.GetAssociatedColor("capacityBarGreen");
                _yellowColor = _colorLibrary.GetAssociatedColor("capacityBarYellow");
                _redColor = _colorLibrary.GetAssociatedColor("capacityBarRed");
            }

            gameObject.SetActive(true);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }
    }
}
