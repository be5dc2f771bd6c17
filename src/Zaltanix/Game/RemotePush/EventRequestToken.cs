using Zaltanix.Messaging;

namespace zaltanix.game.remotepush
{
    /// <summary>Asks for the device's push notification token.</summary>
    public class EventRequestToken : IMessageBusEvent
    {
    }
}
