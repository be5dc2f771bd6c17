/*
 * Handles the device back button for menus. When backToMenu names a menu, that menu is fetched and
 * shown as the main menu; when it is empty, a quit-dialog event goes out on the message bus.
 */
using UnityEngine;
using zaltanix.ui;
using Zenject;
using Zaltanix.Messaging;
using zaltanix.ui.events;

namespace zaltanix.idlecats
{
    public class IdleCatsBasicMenu : BasicMenu
    {
        [Inject]
        protected MenuProvider _menuProvider;

        [Inject]
        private IMessageBus _messageBus;

        public string closeSound;
        /// <summary>
        /// Left empty by default, so the back button asks to quit.
        /// </summary>
        public string backToMenu = string.Empty;

        public override void OnNativeBackButtonClick()
        {
            if (!string.IsNullOrEmpty(backToMenu))
            {
                _menuProvider.GetMenu<IdleCatsBasicMenu>(backToMenu, delegate (IdleCatsBasicMenu menu)
                {
                    _menuController.ShowMainMenu(menu, true);
                });
            }
            else
            {
                QuitGameAlert();
            }
        }

        void QuitGameAlert()
        {
            _messageBus.Notify(new EventShowQuitDialog());
        }

        public override void OnCloseButtonClick()
        {
            base.OnCloseButtonClick();
        }
    }
}
