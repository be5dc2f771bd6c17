/*
 * Integration test that registers a new user with the server and then launches a gacha spin,
 * checking that the first prize's json is "gold". Start takes the container from the scene's
 * SceneContext, and TestRegister sends the register call. Only its success callback starts the
 * DoTest coroutine, which resolves the spin system and runs TestSpinLaunch. After a further
 * second, DoTest passes unless Fail has set _failed.
 */
using UnityEngine;
using System.Collections;
using NUnit.Framework;
using Zenject;
using System;
using System.Collections.Generic;
using zaltanix.coreserver.calls.gachas;
using zaltanix.coreserver.calls.user;
using zaltanix.coreserver.calls;
using zaltanix.gacha;

[IntegrationTest.Timeout(2)]
[IntegrationTest.DynamicTest("TestGacha")]
public class TestGachaSpin: MonoBehaviour 
{
    private GachaSpinSystem _gachaSpinSystem;
    private DiContainer _container;
    /// <summary>
    /// Set by Fail so that DoTest skips IntegrationTest.Pass once any failure has been reported.
    /// </summary>
    private bool _failed;
      
    private void Start ()
    {
        SceneContext sc = FindObjectOfType<SceneContext>();
        _container = sc.Container;
            
        TestRegister();
    }

    private void TestRegister()
    {
        CallUserRegister callUserRegister = _container.Resolve<CallUserRegister>();
        // The UTC timestamp makes the device string differ between runs, so each run registers as
        // a new device.
        callUserRegister.device = "EDITOR TEST DEVICE-" + System.DateTime.UtcNow;
        
        callUserRegister.Call((CallBase callObject) =>
        {
            StartCoroutine(DoTest());
        },(CallBase callObject) => {
            IntegrationTest.Fail("Login error");
        });
    }
    
    private IEnumerator DoTest()
    {
        // Resolved only after registration has succeeded.
        _gachaSpinSystem = _container.Resolve<GachaSpinSystem>();
        
        yield return StartCoroutine(TestSpinLaunch());
        
        if (_failed)
        {
            yield break;
        }
        
        //Delay to let the system finish internal logic
        yield return new WaitForSeconds(1);
        
        IntegrationTest.Pass();
    }
    
    private IEnumerator TestSpinLaunch()
    {
        // The prize and error callbacks report through Fail, so DoTest only sees a failure if the
        // callback runs before its one-second check.
        _gachaSpinSystem.LaunchSpin("TEST_SPIN1", 
            (GachaPrizesModel[] prizes) =>
            {
                if (prizes[0].json != "gold")
                {
                    Fail("TestSpinLaunch wrong prize");
                }
            },
            (int errorCode) =>
            {
                Fail("TestSpinLaunch error: " + errorCode);
            });        
        
        //Delay until spin is created
        yield return new WaitForSeconds(0.2f);
    }

    private void Fail(string text)
    {
        IntegrationTest.Fail(text);
        _failed = true;
    }
}
