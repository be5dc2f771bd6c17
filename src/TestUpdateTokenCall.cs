/*
 * Integration test that registers a device and then sends a token update, passing if the update
 * call reaches its success callback. The update call is resolved before registration, and
 * DoTestToken runs only from the register success callback.
 */
using UnityEngine;
using zaltanix.coreserver.engine;
using Zenject;
using zaltanix.coreserver.calls.user;
using zaltanix.coreserver.calls;

[IntegrationTest.Timeout(30)]
[IntegrationTest.DynamicTest("TestWebEngine")]
public class TestUpdateTokenCall : MonoBehaviour
{
    /// <summary>
    /// Resolved in DoTest before registration so that DoTestToken can fill in its fields and send
    /// it.
    /// </summary>
    public CallUserUpdateToken callUpdateToken;

    private void Start ()
    {
        gameObject.AddComponent<ZenjectBinding>();
        DoTest();
    }
    
    public void DoTest(){
        SceneContext sc = FindObjectOfType<SceneContext>();
        DiContainer di = sc.Container;

        callUpdateToken = di.Resolve<CallUserUpdateToken>();
        CallUserRegister callRegister = di.Resolve<CallUserRegister>();
        callRegister.device = "EDITOR TEST DEVICE";

        callRegister.Call((CallBase callRegisterResult) => {
            DoTestToken();
        },(CallBase callRegisterResult) => {
            IntegrationTest.Fail();
        });    
    }

    protected void DoTestToken () { 
        // Language and token are both set to a fixed string; the test checks only that the call
        // succeeds.
        callUpdateToken.language = "EDITOR TEST DEVICE";
        callUpdateToken.token = "EDITOR TEST DEVICE";

        callUpdateToken.Call((CallBase callObject) => {
            IntegrationTest.Pass();
        },(CallBase callObject) => {
            IntegrationTest.Fail();
        });
    }
}
