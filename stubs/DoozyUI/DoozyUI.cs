// Stand-in for DoozyUI: the UI camera look-up and UIButton, whose click actions were set in an
// inspector the first commit lacks, so a click on it runs nothing.
using System.Linq;
using UnityEngine;

namespace DoozyUI
{
    public static class UIManager
    {
        /// <summary>The camera that draws the UI: the enabled camera on the GameObject named "UICamera", as DoozyUI's set-up names it.</summary>
        public static Camera GetUICamera => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.name == "UICamera");
    }

    public class UIButton : MonoBehaviour
    {
        public void ExecuteButtonClick() { }
    }
}
