/*
 * Registers a guest user, then sends a progress-set call built by the call factory that puts
 * chapter "NEW_ONE" at level 5. It passes when the local dynamic model reports level 5 for that
 * template id. The check reads the model inside the call's success callback, so the result depends
 * on the model already being updated when that callback runs.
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
using zaltanix.coreserver.calls.progress;
using zaltanix.corebase;

[TimeoutAttribute(30)]
[DynamicTest("TestWebEngine")]
public class TestProgressCall : MonoBehaviour
{
    public IWebCallEngine webEngine;

    IGameDynamicModel dynamicModel;
    CallUserRegister callRegister;
    zaltanix.coreserver.calls.inapp.CallInApp callInApp;
    zaltanix.coreserver.calls.inapp.CallTestTid callTestTid;
    UserModel player;
    UserController userController;
    UserView userView;
    CallFactory callFactory;
    CallProgressSet callProgressSet;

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
        // Resolved with the same "localplayer" id as the player model; the final check reads
        // progress from this model.
        dynamicModel = container.Resolve<IGameDynamicModel>("localplayer");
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
                  DoSetProgress();
              }
          },
          (CallBase callObject) =>
          {
              Fail();
          });
    }

    public void DoSetProgress()
    {
        int gems = player.resources["gems"].Value;
        int gold = player.resources["gold"].Value;


        // This call object comes from the factory, not from the container like the register call.
        callProgressSet = callFactory.Create<CallProgressSet>();
        callProgressSet.chapter = "NEW_ONE";
        callProgressSet.currentLevel = 5;

        callProgressSet.Call(
          (CallBase callObject) =>
          {
              // The level must equal the 5 sent above exactly; a chapter left at any other level
              // fails.
              if (dynamicModel.GetProgressByTemplateId("NEW_ONE").currentLevel == 5)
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
