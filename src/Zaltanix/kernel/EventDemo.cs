using Zaltanix.Messaging;

namespace Zaltanix.Kernel
{
    /// <summary>The event that MessageBusIntegrationTest sends; a struct, so its default value is an event too.</summary>
    public struct EventDemo : IMessageBusEvent
    {
    }
}
