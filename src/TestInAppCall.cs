/*
 * Runs a three-step server chain: it registers a guest user, buys the in-app "test_inapp" and
 * expects local gems to rise by exactly 10, then sends the transaction id from that purchase to a
 * check call. It passes only if the check reports the id valid. Each step starts from the success
 * callback of the one before, so the calls run strictly in sequence. Any error callback or failed
 * check ends the test with Fail.
 */
using UnityEngine;
using static IntegrationTest;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.calls;
using Zaltanix.Kernel;
using zaltanix.coreserver.calls.inapp;
using zaltanix.coreserver.calls.user;
using System;
using Zenject;
using zaltanix.corebase.user;

[TimeoutAttribute(30)]
[DynamicTest("TestWebEngine")]
public class TestInAppCall : MonoBehaviour
{
    public IWebCallEngine webEngine;

    CallUserRegister callRegister;
    CallInApp callInApp;
    CallTestTid callTestTid;
    UserModel player;
    UserController userController;
    UserView userView;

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
        callInApp = container.Resolve<CallInApp>();
        callTestTid = container.Resolve<CallTestTid>();
        player = container.Resolve<UserModel>("localplayer");
        userController = container.Resolve<UserController>();
        userView = container.Resolve<UserView>("localUserView");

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
                  DoInApp();
              }
          },
          (CallBase callObject) =>
          {
              Fail();
          });
    }

    public void DoInApp()
    {
        // Gems are read before the purchase so the callback can compare against them; e.g. 40
        // before means exactly 50 afterwards, and 49 or 51 both fail.
        int startGems = userController.GetResourceAmount("gems");
        callInApp.inApp = "test_inapp";
        callInApp.Call(
            (CallBase callData) =>
            {
                if (userController.GetResourceAmount("gems") == startGems + 10)
                    DoTidTest(callInApp.tid);
                else
                    Fail("No se han actualizado las gemas");
            },
            (CallBase callData) =>
            {
                Fail("Error en la llamada de InApp");
            });
    }

    /// <summary>
    /// The tid comes from the in-app call's result, so this runs only after that call succeeded;
    /// the verdict rests on the v flag set by the check call.
    /// </summary>
    public void DoTidTest(string tid)
    {
        callTestTid.tid = tid;

        callTestTid.Call(
            (CallBase callData) =>
            {
                if (callTestTid.v)
                    Pass();
                else
                    Fail("TID not valid");
            },
            (CallBase callData) =>
            {
                Fail("Error TID call");
            });
    }

}
