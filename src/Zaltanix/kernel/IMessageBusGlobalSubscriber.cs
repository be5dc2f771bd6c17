using System;
using Zaltanix.Messaging;

namespace Zaltanix.Kernel
{
    /// <summary>The project's global message bus, as every scene reaches it.</summary>
    public interface IMessageBusGlobalSubscriber : IMessageBus
    {
        void SubscribeToGlobalBus<T>(Action<IMessageBusEvent> callback) where T : IMessageBusEvent;
    }
}
