using System;

namespace Zaltanix.Messaging
{
    /// <summary>Publishes events to the callbacks subscribed to their type.</summary>
    public interface IMessageBus
    {
        void Subscribe<T>(Action<IMessageBusEvent> callback) where T : IMessageBusEvent;

        void UnSubscribe<T>(Action<IMessageBusEvent> callback) where T : IMessageBusEvent;

        void Notify<T>(T busEvent) where T : IMessageBusEvent;
    }
}
