using Zenject;
using zaltanix.input;

namespace zaltanix.ui
{
    /// <summary>
    /// A menu shown on top of the main menu, over a background; its popup animation events
    /// (OnPopupInAnimationStart, OnPopupOutAnimationStart) come with the menu's own. A touch on the
    /// background or the back key closes it.
    /// </summary>
    public class PopupMenu : BasicMenu
    {
        /// <summary>The scene's input module, which a popup may unfilter while it is open.</summary>
        [Inject(Optional = true)] protected FilteredInputModule _filteredInputModule;

        public override void Show()
        {
            bool wasVisible = isVisible;
            base.Show();
            if (!wasVisible)
            {
                SendMessage("OnPopupInAnimationStart", UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
        }

        public override void Hide()
        {
            bool wasVisible = isVisible;
            base.Hide();
            if (wasVisible)
            {
                SendMessage("OnPopupOutAnimationStart", UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
        }

        public virtual void OnPopupInAnimationStart()
        {
        }

        public virtual void OnPopupOutAnimationStart()
        {
        }

        public virtual void OnPopupBackgroundClick()
        {
            Hide();
        }
    }
}
