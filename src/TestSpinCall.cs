/*
 * Subscribes to the global message bus for successful gacha events, registers a guest user, then
 * launches the spin "TEST_SPIN1". It passes only when the first prize returned is "gold" and a
 * matching gacha event was seen. All setup runs in Start, and the bus subscription is made before
 * any call so that an event published during the spin is caught.
 */
using UnityEngine;
using static IntegrationTest;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.gachas;
using Zaltanix.Kernel;
using zaltanix.coreserver.calls.user;
using Zenject;
using zaltanix.corebase.user;
using System;
using Zaltanix.Messaging;

[TimeoutAttribute(30)]
[DynamicTest("TestWebEngine")]
public class TestSpinCall : MonoBehaviour
{
    public IWebCallEngine webEngine;

    [Inject]
    public CallUserRegister callRegister;

    UserController userController;
    UserView userView;

    IMessageBusGlobalSubscriber _messageBus;

    /// <summary>
    /// Set only by the bus handler, and only when the event's first prize is "gold". The spin
    /// callback reads it, so the event must arrive before that callback runs for the test to pass.
    /// </summary>
    bool eventReceived = false;

    void Start()
    {
        var scene = UnityEngine.Object.FindObjectOfType<SceneContext>();
        var container = scene.Container;

        webEngine = container.Resolve<IWebCallEngine>();
        callRegister = container.Resolve<CallUserRegister>();
        userController = container.Resolve<UserController>();
        userView = container.Resolve<UserView>("localUserView");
        _messageBus = container.Resolve<IMessageBusGlobalSubscriber>();
        _messageBus.Subscribe<EventGachaCallSuccessful>((ev) =>
        {
            // Only the first prize is checked; an event with any other first prize leaves the flag
            // unchanged.
            if (((EventGachaCallSuccessful)ev).prizes[0].json == "gold")
            {
                eventReceived = true;
            }
        });

        callRegister.device = "EDITOR TEST DEVICE";
        callRegister.Call(
          (CallBase callObject) =>
          {
              CallUserRegister callRegister = (CallUserRegister)callObject;
              if (!userController.GetNick().StartsWith("guest") || string.IsNullOrEmpty(callRegister.session))
              {
                  Fail();
              }
              else
              {
                  TestSpin(container.Resolve<CallSpinLaunch>());
              }
          },
          (CallBase callObject) => {
              Fail();
          });
    }

    private void TestSpin(CallSpinLaunch spinCall)
    {
        spinCall.spin = "TEST_SPIN1";
        spinCall.Call(
          (CallBase callObject) => {
              CallSpinLaunch callSpin = (CallSpinLaunch)callObject;
              if (callSpin.prizes[0].json == "gold" && eventReceived)
              {
                  Pass();
              }
              else
              {
                  Fail();
              }
          },
          (CallBase callObject) => {
              Fail();
          });
    }
}
