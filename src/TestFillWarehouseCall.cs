/*
 * Registers a guest user and then asks the server to fill the gold warehouse with percentage 1,
 * passing when gems went down and gold went up. The fill call is built by the call factory and
 * sent from the register success callback. Resource amounts are read from the local player model,
 * resolved with the "localplayer" id, just before the fill is sent.
 */
using UnityEngine;
using static IntegrationTest;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.calls;
using Zaltanix.Kernel;
using zaltanix.coreserver.calls.user;
using System;
using Zenject;
using zaltanix.corebase.user;
using zaltanix.corebase;

[TimeoutAttribute(30)]
[DynamicTest("TestWebEngine")]
public class TestFillWarehouseCall : MonoBehaviour
{
    public IWebCallEngine webEngine;

    CallUserRegister callRegister;
    zaltanix.coreserver.calls.inapp.CallInApp callInApp;
    zaltanix.coreserver.calls.inapp.CallTestTid callTestTid;
    UserModel player;
    UserController userController;
    UserView userView;
    CallFactory callFactory;
    CallUserFillWarehouse callFillWarehouse;

    void Start()
    {
        gameObject.AddComponent<ZenjectBinding>();
        DoTest();
    }

    public void DoTest()
    {
        var scene = UnityEngine.Object.FindObjectOfType<SceneContext>();
        var container = scene.Container;

        webEngine = container.Resolve<IWebCallEngine>();

        callRegister = container.Resolve<CallUserRegister>();
        callFactory = container.Resolve<CallFactory>();
        player = container.Resolve<UserModel>("localplayer");
        userController = container.Resolve<UserController>();
        userView = container.Resolve<UserView>("localUserView");

        callRegister.device = "EDITOR TEST DEVICE";

        callRegister.Call(
          (CallBase callObject) =>
          {
              CallUserRegister callRegister = (CallUserRegister)callObject;
              // Fails when the nick is not a guest one or no session came back; only a guest with a
              // session goes on to the fill.
              if (!userController.GetNick().StartsWith("guest") || string.IsNullOrEmpty(callRegister.session))
              {
                  Fail();
              }
              else
              {
                  DoFill();
              }
          },
          (CallBase callObject) =>
          {
              Fail();
          });
    }

    public void DoFill()
    {
        // Starting amounts are captured before the call, so the success callback can compare the
        // model's later values against them.
        int gems = player.resources["gems"].Value;
        int gold = player.resources["gold"].Value;


        // This call object comes from the factory, not from the container like the register call.
        callFillWarehouse = callFactory.Create<CallUserFillWarehouse>();
        callFillWarehouse.resource = "gold";
        callFillWarehouse.percentage = 1f;

        callFillWarehouse.Call(
          (CallBase callObject) =>
          {
              // Both changes are strict: e.g. 100 gems and 500 gold before passes with 90 gems and
              // 800 gold, but fails if gems stay at 100 or gold stays at 500.
              if (player.resources["gems"].Value < gems && player.resources["gold"].Value > gold)
              {
                  // ok
                  Pass();
              }
              else
              {
                  // fail
                  Fail();
              }
          },
          (CallBase callObject) =>
          {
              Fail();
          });
    }
}
