/*
 * Checks that an event sent through the message bus reaches a subscriber. A handler for EventDemo
 * is subscribed on the IMessageBus, and a default EventDemo is then sent through the
 * IMessageBusGlobalSubscriber. The handler passes when it receives a non-null event.
 */
#define ZALTANIX_TEST_INTEGRATION
using UnityEngine;
using Zaltanix.Messaging;
using System;
using Zenject;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.errors;

namespace Zaltanix.Kernel
{
    [IntegrationTest.DynamicTestAttribute("TestMessageBus"), IntegrationTest.TimeoutAttribute(30f)]
    public class MessageBusIntegrationTest : MonoBehaviour
    {
        private const int EventTypeTest = 1;
        private void Start()
        {
            DoTest();
        }

        public void DoTest()
        {
            SceneContext sceneContext = FindObjectOfType<SceneContext>();
            DiContainer container = sceneContext.Container;

            IMessageBus msgBus = container.Resolve<IMessageBus>();
            msgBus.Subscribe<EventDemo>(
                (IMessageBusEvent e) =>
                {
                    if (e != null)
                        IntegrationTest.Pass();
                    else
                        IntegrationTest.Fail();
                }
            );

            // The same variable now holds the global subscriber, which therefore must also
            // implement IMessageBus.
            msgBus = container.Resolve<IMessageBusGlobalSubscriber>();
            msgBus.Notify<EventDemo>(default(EventDemo));
        }
    }
}
