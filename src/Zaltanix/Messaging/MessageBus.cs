using System;
using System.Collections.Generic;
using System.Linq;
using Zaltanix.Kernel;

namespace Zaltanix.Messaging
{
    /// <summary>
    /// A message bus. The project binds one as the global bus, which IMessageBusGlobalSubscriber
    /// reaches from every scene; a scene may bind its own.
    /// </summary>
    public class MessageBus : IMessageBusGlobalSubscriber
    {
        private readonly Dictionary<Type, List<Action<IMessageBusEvent>>> _subscribers = new Dictionary<Type, List<Action<IMessageBusEvent>>>();

        public void Subscribe<T>(Action<IMessageBusEvent> callback) where T : IMessageBusEvent
        {
            if (!_subscribers.TryGetValue(typeof(T), out List<Action<IMessageBusEvent>> callbacks))
            {
                _subscribers[typeof(T)] = callbacks = new List<Action<IMessageBusEvent>>();
            }
            callbacks.Add(callback);
        }

        public void SubscribeToGlobalBus<T>(Action<IMessageBusEvent> callback) where T : IMessageBusEvent
        {
            Subscribe<T>(callback);
        }

        public void UnSubscribe<T>(Action<IMessageBusEvent> callback) where T : IMessageBusEvent
        {
            if (_subscribers.TryGetValue(typeof(T), out List<Action<IMessageBusEvent>> callbacks))
            {
                callbacks.Remove(callback);
            }
        }

        public void Notify<T>(T busEvent) where T : IMessageBusEvent
        {
            Type type = busEvent == null ? typeof(T) : busEvent.GetType();
            if (_subscribers.TryGetValue(type, out List<Action<IMessageBusEvent>> callbacks))
            {
                // A copy, so that a callback may subscribe or unsubscribe while the event is sent.
                foreach (Action<IMessageBusEvent> callback in callbacks.ToList())
                {
                    callback(busEvent);
                }
            }
        }
    }
}
