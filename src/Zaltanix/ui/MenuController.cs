using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace zaltanix.ui
{
    /// <summary>
    /// Keeps the main menu and the popups open above it, newest on top: the main menu loses its
    /// focus while a popup is open, and the back key reaches the top one.
    /// </summary>
    public class MenuController : MonoBehaviour
    {
        private readonly List<PopupMenu> _popups = new List<PopupMenu>();

        public BasicMenu mainMenu { get; private set; }

        /// <summary>Makes a menu the main one, hiding the one before when asked to.</summary>
        public void ShowMainMenu(BasicMenu menu, bool hideCurrent)
        {
            if (hideCurrent && mainMenu != null && mainMenu != menu)
            {
                mainMenu.Hide();
            }
            mainMenu = menu;
            menu.Show();
        }

        public PopupMenu PeekTopPopup()
        {
            return _popups.LastOrDefault();
        }

        /// <summary>What the back key reaches: the top popup, else the main menu.</summary>
        public void OnNativeBackButtonClick()
        {
            BasicMenu top = (BasicMenu)PeekTopPopup() ?? mainMenu;
            top?.OnNativeBackButtonClick();
        }

        public void OnMenuShown(BasicMenu menu)
        {
            if (menu is PopupMenu popup)
            {
                if (_popups.Count == 0)
                {
                    mainMenu?.LoseFocus();
                }
                _popups.Remove(popup);
                _popups.Add(popup);
            }
            else if (mainMenu == null)
            {
                mainMenu = menu;
            }
        }

        public void OnMenuHidden(BasicMenu menu)
        {
            if (menu is PopupMenu popup && _popups.Remove(popup) && _popups.Count == 0 && mainMenu != null && mainMenu.isVisible)
            {
                mainMenu.GetFocus();
            }
        }
    }
}
