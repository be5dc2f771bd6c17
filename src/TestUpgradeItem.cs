/*
 * Registers a guest and then improves the item at position 0 of the "CRAFTING" inventory, passing
 * when that item's level is 1 after the call. Start resolves every dependency, including the
 * "localplayer" game model, from the scene container. It keeps the container for DoUpgradeTest.
 */
using UnityEngine;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.calls.buildingservice;
using zaltanix.coreserver.calls.buildingservice.craft;
using zaltanix.buildings;
using System;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.calls.user;
using zaltanix.corebase.user;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.data.item;
using zaltanix.corebase.inventory;
using Zenject;
using zaltanix.corebase.Upgrade;

/// <summary>
/// The runner fails the test if it has not passed within 30 seconds.
/// </summary>
[IntegrationTest.TimeoutAttribute(30f), IntegrationTest.DynamicTestAttribute("TestWebEngine")]
public class TestUpgradeItem : MonoBehaviour  {
    [Inject]
    public IWebCallEngine webEngine;
    [Inject]
    public ServerTimeController timeController;
    [Inject(Id = "localplayer")]
    public IGameDynamicModel dynamicData;
    private DiContainer Container;
    private CallUserRegister callRegister;
    private UserController player;

    private void Start()
    {
        SceneContext sceneContext = FindObjectOfType<SceneContext>();
        Container = sceneContext.Container;
        callRegister = Container.Resolve<CallUserRegister>();
        player = Container.Resolve<UserController>();
        timeController = Container.Resolve<ServerTimeController>();
        // Resolving by the "localplayer" id replaces whatever injection set, so DoUpgradeTest
        // reads the container's instance.
        dynamicData = Container.Resolve<IGameDynamicModel>("localplayer");
        callRegister.device = "EDITOR TEST DEVICE";
        callRegister.Call(
            (CallBase callObject) => {
                CallUserRegister callObjectUserRegister = ((CallUserRegister)callObject);
                if (!player.GetNick().StartsWith("guest") || string.IsNullOrEmpty(callObjectUserRegister.session))
                {
                    IntegrationTest.Fail();
                }else
                {
                    DoUpgradeTest();
                }
            },(CallBase callObject) => { IntegrationTest.Fail(); }
        );
    }

    private void DoUpgradeTest()
    {
        CallImproveItem callImprove = Container.Resolve<CallImproveItem>();
        // The item model is fetched before the call and read again in the callback, so the level
        // check sees whatever the call wrote into that same instance.
        InventoryDynamicModel crafting = dynamicData.GetInventory("CRAFTING");
        Slot itemOnCrafting = crafting.GetSlotByPosition(0);
        ItemDynamicModel itemModel = dynamicData.GetItem(itemOnCrafting.itemId);
        
        callImprove.DynamicItemId = itemModel.id;
        callImprove.Time = timeController.GetServerTimestamp();
        callImprove.Call((CallBase callObject) =>
        {
            // Level 1 exactly is required; any other level, or a failure callback, fails the test.
            if(itemModel.level == 1)
            {
                IntegrationTest.Pass();
            }
            else
            {
                IntegrationTest.Fail();
            }
                
        }, 
        (CallBase callObject) => { IntegrationTest.Fail(); }
        );
    }
}
