/*
 * Registers a guest user, then tests local resource subscriptions in two stages chained through
 * callbacks. Adding 100 gold fires a gold subscriber. That subscriber clears all local
 * subscriptions, subscribes a gems listener and removes it at once, subscribes a second gems
 * listener, and adds 200 gems. The test passes when the second listener fires.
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

[TimeoutAttribute(30)]
[DynamicTest("TestWebEngine")]
public class TestRegisterAndSubscribeResources : MonoBehaviour
{
  public IWebCallEngine webEngine;

  [Inject]
  public CallUserRegister callRegister;

  private UserController userController;

  void Start()
  {
    gameObject.AddComponent<ZenjectBinding>();
    DoTest();
  }

  public void DoTest()
  {
    SceneContext sceneContext = UnityEngine.Object.FindObjectOfType<SceneContext>();
    DiContainer Container = sceneContext.Container;
    webEngine = Container.Resolve<IWebCallEngine>();

    callRegister = Container.Resolve<CallUserRegister>();
    userController = Container.Resolve<UserController>();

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
          DoResourcesTest(userController, Container);
        }
      },
      (CallBase callObject) =>
      {
        Fail();
      });
  }

  void DoResourcesTest(UserController userController, DiContainer container)
  {
    // The handler starts the second stage, so that stage runs only if adding gold notifies local
    // subscribers.
    userController.SubscribeLocal("gold", x =>
    {
      DoResourcesTestWithoutSubscribers(userController, container);

    });

    userController.AddResourceAmount("gold", 100);
  }

  void DoResourcesTestWithoutSubscribers(UserController userController, DiContainer container)
  {
    // UnSubscribeLocalAll
    userController.UnSubscribeLocalAll();
    // UnSubscribe
    int actualGems = userController.GetResourceAmount("gems");
    // This listener is removed before any gems are added; if it still ran with a changed amount,
    // e.g. 300 against the 100 read above, the test would fail.
    IDisposable disposable = userController.SubscribeLocal("gems", x =>
    {
      if (x != actualGems)
        Fail("Invocada la primera subscripcion y no debería");
    });
    userController.UnSubscribeLocal(disposable);
    userController.SubscribeLocal("gems", x =>
    {
      Pass();
    });
    userController.AddResourceAmount("gems", 200);
  }
}
