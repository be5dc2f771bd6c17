/*
 * Registers a guest user and then runs the in-game purchase "test_ingame". It passes only when
 * local gems drop by exactly 5 and gold rises by exactly 10000. The purchase starts from the
 * register success callback, and the starting amounts are read just before it is sent.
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
public class TestInGameCall : MonoBehaviour
{
    public IWebCallEngine webEngine;

    CallUserRegister callRegister;
    CallInGame callInGame;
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
        callInGame = container.Resolve<CallInGame>();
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
                  DoInGame();
              }
          },
          (CallBase callObject) =>
          {
              Fail();
          });
    }

    public void DoInGame()
    {
        int startGems = userController.GetResourceAmount("gems");
        int startGold = userController.GetResourceAmount("gold");

        // This local gems subscription only logs each new value and plays no part in the verdict.
        userController.SubscribeLocal("gems", (int newValue) => {
            Debug.Log("GEMAS CAMBIADAS A " + newValue);
        });

        callInGame.inGame = "test_ingame";
        callInGame.Call(
            (CallBase callData) =>
            {
                // Both resources must match exactly; e.g. 20 gems and 0 gold before means 15 gems
                // and 10000 gold after, and anything else fails.
                if (userController.GetResourceAmount("gems") == startGems - 5 &&
                    userController.GetResourceAmount("gold") == startGold + 10000)
                    Pass();
                else
                    Fail("No se han actualizado las gemas y el oro");
            },
            (CallBase callData) =>
            {
                // The failed call's error code is added to the failure message.
                Fail("Error en la llamada de InGame. ErrorCode=" + callData.errorCode);
            });
    }

}
