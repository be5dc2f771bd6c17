using Zaltanix.Messaging;

namespace zaltanix.ui.events
{
    /// <summary>Asks for the dialog that offers to quit the game.</summary>
    public class EventShowQuitDialog : IMessageBusEvent
    {
    }
}
