/*
 * Sends an echo call carrying a fixed string and reports the integration test as passed when the
 * call's success callback runs, or failed when its error callback runs.
 */
using UnityEngine;
using static IntegrationTest;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.calls;
using Zaltanix.Kernel;
using Zenject;

[TimeoutAttribute(30)]
[DynamicTest("TestWebEngine")]
public class TestMaxTries : MonoBehaviour
{
    [Inject]
    public IWebCallEngine webEngine;

    [Inject]
    public CallEcho callEcho;

    void Start()
    {
        DoTest();
    }

    public void DoTest()
    {
        // The injected fields are reassigned from the first SceneContext found, so the objects
        // used come from that container.
        DiContainer container = Object.FindObjectOfType<SceneContext>().Container;

        webEngine = container.Resolve<IWebCallEngine>();
        callEcho = container.Resolve<CallEcho>();

        callEcho.voice = "Echo test string";

        callEcho.Call(
          (CallBase callObject) => {
              Pass();

          },
          (CallBase callObject) => {
              Fail();
          });
    }
}
