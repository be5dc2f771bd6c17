/*
 * Registers a guest and then converts premium currency into 5000 gold, checking the local player's
 * resources afterwards. Start adds a ZenjectBinding to this object before DoTest resolves every
 * dependency from the scene container. The registration callback starts DoFill only for a guest
 * nick with a session. DoFill records gems and gold and computes the expected premium cost before
 * sending the conversion, so the callback can compare the model's new values against them.
 */
using UnityEngine;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.buildingservice;
using zaltanix.corebase;
using zaltanix.coreserver.calls.buildingservice.booster;
using zaltanix.buildings;
using System;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.calls.user;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.inapp;

/// <summary>
/// The test fails if it has not passed within the 30-second timeout.
/// </summary>
[IntegrationTest.TimeoutAttribute(30f), IntegrationTest.DynamicTestAttribute("TestWebEngine")]
public class TestBuyResourceWithPremium : MonoBehaviour  {
    public IWebCallEngine webEngine;
    private CallUserRegister callRegister;
    private CallInApp callInApp;
    private CallTestTid callTestTid;
    private UserModel player;
    private UserController userController;
    private UserView userView;
    private BuildingSystem buildingSystem;
    private CallUserConvertResource.Factory callConvertFactory;
    private CallUserConvertResource callConvert;

    private void Start()
    {
        this.gameObject.AddComponent<Zenject.ZenjectBinding>();
        DoTest();
    }

    public void DoTest()
    {
        Zenject.SceneContext sceneContext = FindObjectOfType<Zenject.SceneContext>();
        Zenject.DiContainer container = sceneContext.Container;
        webEngine = container.Resolve<IWebCallEngine>();
        callRegister= container.Resolve<CallUserRegister>();
        callConvertFactory = container.Resolve<CallUserConvertResource.Factory>();
        player = container.Resolve<UserModel>("localplayer");
        userController = container.Resolve<UserController>();
        userView = container.Resolve<UserView>("localUserView");
        buildingSystem = container.Resolve<BuildingSystem>();
        callRegister.device = "EDITOR TEST DEVICE";
        callRegister.Call(
            (CallBase callObject) => {
                CallUserRegister callObjectUserRegister = ((CallUserRegister)callObject);

                if (!userController.GetNick().StartsWith("guest") || string.IsNullOrEmpty(callObjectUserRegister.session))
                {
                    IntegrationTest.Fail();
                }else
                {
                    DoFill();
                }
            }, 
            (CallBase callObject) => { IntegrationTest.Fail(); }
        );
        
        
    }

    public void DoFill()
    {
        // Init must run before GetPremiumForResource, which prices the same "gold" and 5000 pair
        // that the call sends.
        buildingSystem.Init();
        int conversion = buildingSystem.GetPremiumForResource("gold", 5000);
        // These values are read before the call, so the callback still has the amounts from before
        // the conversion.
        int gems = player.resources["gems"].Value;
        int gold = player.resources["gold"].Value;
        callConvert = callConvertFactory.Create();
        callConvert.resource = "gold";
        callConvert.amount = 5000;
        callConvert.Call((CallBase callObject) =>
        {
            // Passes only when gems fell by exactly the computed cost and gold rose. For example,
            // 100 gems with a cost of 20 must leave exactly 80, while any gold increase is enough.
            if (player.resources["gems"].Value == gems - conversion && player.resources["gold"].Value > gold)
            {
                IntegrationTest.Pass();
            } else
            {
                IntegrationTest.Fail();
            }
        }, (CallBase callObject) => { IntegrationTest.Fail(); }
        );
    }
}
