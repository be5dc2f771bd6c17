/*
 * Registers a user from the editor test device and passes when the local nick starts with "guest"
 * and the register call returned a session. An error callback fails the test.
 */
using UnityEngine;
using static IntegrationTest;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.calls;
using Zaltanix.Kernel;
using zaltanix.coreserver.calls.user;
using Zenject;
using zaltanix.corebase.user;
using zaltanix.corebase;

[TimeoutAttribute(30)]
[DynamicTest("TestWebEngine")]
public class TestRegisterCall : MonoBehaviour
{
    public IWebCallEngine webEngine;

    [Inject]
    public CallUserRegister callRegister;
    UserController userController;
    UserView userView;

    void Start()
    {      
      // The binding component is added before DoTest, which resolves every dependency from the
      // first SceneContext found.
      gameObject.AddComponent<ZenjectBinding>();
      DoTest();
    }

    public void DoTest()
    {
        var scene = UnityEngine.Object.FindObjectOfType<SceneContext>();
        var container = scene.Container;

        webEngine = container.Resolve<IWebCallEngine>();
        // The injected callRegister is reassigned from the container, so the container's instance
        // is the one that gets called.
        callRegister = container.Resolve<CallUserRegister>();
        userController = container.Resolve<UserController>();
        userView = container.Resolve<UserView>("localUserView");


        callRegister.device = "EDITOR TEST DEVICE";
        callRegister.Call(
          (CallBase callObject) => {
              // The callback's argument is cast back to the register call to read the session it
              // filled in.
              CallUserRegister callRegister = (CallUserRegister)callObject;
              // Success means a guest nick and a session returned; a non-guest player or an empty
              // session fails.
              if (!userController.GetNick().StartsWith("guest") || string.IsNullOrEmpty(callRegister.session))
              {
                  Fail();
              }
              else
              {
                  Pass();
              }

          },
          (CallBase callObject) => {
              Fail();
          });
    }
}
