using UnityEngine;
using Zaltanix.Messaging;
using Zenject;
using zaltanix.ui.events;

namespace zaltanix.ui
{
    /// <summary>
    /// Takes the device's back key: it reaches the top menu, as the menu controller says. The quit
    /// alert is asked for through the message bus.
    /// </summary>
    public class NativeBackButtonController : MonoBehaviour
    {
        private static IMessageBus _messageBus;

        [Inject] private MenuController _menuController;

        [Inject]
        private void OnInject(IMessageBus messageBus)
        {
            _messageBus = messageBus;
        }

        private void Update()
        {
            if (Input.GetKeyDown("escape"))
            {
                _menuController.OnNativeBackButtonClick();
            }
        }

        public static void ShowQuitAlert()
        {
            _messageBus?.Notify(new EventShowQuitDialog());
        }
    }
}
