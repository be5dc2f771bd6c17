/*
 * Integration test that registers a device, then changes the user's nick through CallUpdateNick.
 * After the server replies, the test passes only if UserController's nick begins with the nick
 * that was sent. Registration must succeed first, because DoChangeNick is started only from the
 * register success callback.
 */
using NUnit.Framework;
using UnityEngine;
using Zenject;
using System;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.calls.user;
using zaltanix.coreserver.calls;
using zaltanix.corebase.user;

[IntegrationTest.Timeout(30)]
[IntegrationTest.DynamicTest("TestWebEngine")]
public class TestUpdateNickCall : MonoBehaviour
{
    public IWebCallEngine webEngine;
    private CallUserRegister callRegister;
    private CallUpdateNick callUpdateNick;
    private UserController userController;
    private UserView userView;

    private DiContainer Container;
    
    private void Start ()
    {
        // Adds a ZenjectBinding component at runtime before DoTest runs.
        gameObject.AddComponent<ZenjectBinding>();
        DoTest();
    }
    
    public void DoTest(){
        SceneContext sc = FindObjectOfType<SceneContext>();
        Container = sc.Container;
        
        webEngine = Container.Resolve<IWebCallEngine>();

        callRegister = Container.Resolve<CallUserRegister>();
        userController = Container.Resolve<UserController>();
        userView = Container.Resolve<UserView>("localUserView");

        callRegister.device = "EDITOR TEST DEVICE";
        callRegister.Call((CallBase callObject) => {
            DoChangeNick();
        },(CallBase callObject) => {
            IntegrationTest.Fail();
        });    
    }

    public void DoChangeNick() { 
        callUpdateNick = Container.Resolve<CallUpdateNick>();
        
        // Concatenates the frame's delta time with the local date and time text, so the nick
        // differs between runs.
        string newNick = Time.deltaTime + System.DateTime.Now.ToString();
        callUpdateNick.nick = newNick;

        callUpdateNick.Call((CallBase callObject) => {
            // IndexOf returns 0 only when the stored nick starts with newNick. It returns -1 if
            // the nick is absent and a larger index if it appears later, and both of those fail.
            int i = userController.GetNick().IndexOf(newNick);
            
            if (i == 0) {
                IntegrationTest.Pass();
            } else {
                IntegrationTest.Fail();
            }
        },(CallBase callObject) => {
            IntegrationTest.Fail();
        });    
    }
}
