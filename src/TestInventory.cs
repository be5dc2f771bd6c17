/*
 * Registers a guest and then runs three inventory calls in order, each started from the previous
 * call's success callback. The first swaps two slots in the "PLAYERBASE" inventory, the second
 * moves an item from there into the "EQUIPMENT" inventory, and the third removes one item from
 * "PLAYERBASE". Each step finds its inventories by templateId in the game model held by the call
 * object and records slot contents before calling. It then compares them with the same inventory
 * objects afterwards. Only the remove step calls Pass; failure callbacks and failed checks end the
 * test.
 */
using UnityEngine;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.calls.buildingservice.craft;
using zaltanix.buildings;
using System;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.calls.user;
using zaltanix.corebase.user;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inventoryService;
using Zenject;

public class TestInventory : MonoBehaviour  {
    [Inject]
    public IWebCallEngine webEngine;
    [Inject]
    public ServerTimeController timeController;
    private CallUserRegister callRegister;
    private UserController player;

    private void Start()
    {
        SceneContext sceneContext = FindObjectOfType<SceneContext>();
        DiContainer container = sceneContext.Container;
        // A SceneContext must be in the scene, because Container is read from the object
        // FindObjectOfType returns.
        callRegister = container.Resolve<CallUserRegister>();
        player = container.Resolve<UserController>();
        timeController = container.Resolve<ServerTimeController>();
        callRegister.device = "EDITOR TEST DEVICE";
        callRegister.Call(
            (CallBase callObject) => {
                CallUserRegister callObjectUserRegister = ((CallUserRegister)callObject);
                if (!player.GetNick().StartsWith("guest") || string.IsNullOrEmpty(callObjectUserRegister.session))
                {
                    IntegrationTest.Fail();
                }else
                {
                    DoSwapTest();
                }
            },(CallBase callObject) => { IntegrationTest.Fail(); }
        );
    }

    private void DoSwapTest()
    {
        Zenject.SceneContext sceneContext = FindObjectOfType<Zenject.SceneContext>();
        Zenject.DiContainer container = sceneContext.Container;
        CallSwap swapSlot = container.Resolve<CallSwap>();
        // The call's dynamicData must be a GameDynamicModel, since the cast throws otherwise.
        Zaltanix.Game.GameDynamicModel model = (Zaltanix.Game.GameDynamicModel)swapSlot.dynamicData;
        InventoryDynamicModel inv = null;
        // Takes the first inventory whose templateId is "PLAYERBASE"; if there is none, inv stays
        // null and the slot lookup below throws.
        foreach (InventoryDynamicModel inventory in model.inventories.Values)
        {
            if (inventory.templateId == "PLAYERBASE")
            {
                inv = inventory;
                break;
            }
        }
        Slot source = inv.GetSlotByPosition(0);
        Slot target = inv.GetSlotByPosition(1);
        string sourceItemId = source.itemId, targetItemId = target.itemId;
        swapSlot.SourceInventoryId = inv.id;
        // Swaps slots 1 and 0; the slots' item ids are taken by position before the call so they can
        // be compared afterwards.
        swapSlot.SoruceSlotID = "1";
        swapSlot.TargetSlotID = "0";
        swapSlot.Time = timeController.GetServerTimestamp();
        swapSlot.Call((CallBase callObject) =>
        {
            Slot oldSource = source;
            Slot currentSource = inv.GetSlotByPosition(0);
            Slot currentTarget = inv.GetSlotByPosition(1);
            // Only logs whether position 0 still returns the same Slot instance; it does not
            // affect the result.
            if (object.ReferenceEquals(oldSource, currentSource))
            {
                Debug.Log("Iguales");
            }
            // Passes when the item ids recorded before the call appear exchanged: position 0 now
            // holds the id from position 1, and position 1 holds the id from position 0.
            if(currentSource.itemId == targetItemId && currentTarget.itemId == sourceItemId)
            {
                DoMoveTest();
            }else
            {
                IntegrationTest.Fail();
            }
        }, (CallBase callObject) => { IntegrationTest.Fail(); }
        );
    }

    private void DoMoveTest()
    {
        Zenject.SceneContext sceneContext = FindObjectOfType<Zenject.SceneContext>();
        Zenject.DiContainer container = sceneContext.Container;
        CallMove moveSlot = container.Resolve<CallMove>();
        Zaltanix.Game.GameDynamicModel model = (Zaltanix.Game.GameDynamicModel)moveSlot.dynamicData;
        InventoryDynamicModel playerBase = null;
        InventoryDynamicModel equipment = null;
        // With no break, the last inventory matching each template wins if several share it.
        foreach (InventoryDynamicModel inventory in model.inventories.Values)
        {
            if (inventory.templateId.Equals("PLAYERBASE"))
            {
                playerBase = inventory;
            }
            else if (inventory.templateId.Equals("EQUIPMENT"))
            {
                equipment = inventory;
            }
        }
        // The item id at position 0 of the player base is stored before the call, so the check can
        // find it at position 1 of the equipment inventory after the move.
        Slot itemGold = playerBase.GetSlotByPosition(0);
        string itemGoldId = itemGold.itemId;
        moveSlot.SourceInventoryId = playerBase.id;
        moveSlot.TargetInventoryId = equipment.id;
        moveSlot.SoruceSlotID = "0";
        moveSlot.TargetSlotID = "1";
        moveSlot.Time = timeController.GetServerTimestamp();
        moveSlot.Call((CallBase callObject) =>
        {
            Slot slot = equipment.GetSlotByPosition(1);
            // Slot.NullSlot marks an empty position at the target.
            if (slot == Slot.NullSlot)
            {
                IntegrationTest.Fail();
            }
                
            if(slot.itemId == itemGoldId)
            {
                DoRemoveTest();
            }else
            {
                IntegrationTest.Fail();
            }
        }, (CallBase callObject) => { IntegrationTest.Fail(); }
        );
    }

    private void DoRemoveTest()
    {
        Zenject.SceneContext sceneContext = FindObjectOfType<Zenject.SceneContext>();
        Zenject.DiContainer container = sceneContext.Container;
        CallRemove callRemove = container.Resolve<CallRemove>();
        Zaltanix.Game.GameDynamicModel model = (Zaltanix.Game.GameDynamicModel)callRemove.dynamicData;
        InventoryDynamicModel playerBase = null;
        foreach (InventoryDynamicModel inventory in model.inventories.Values)
        {
            if (inventory.templateId.Equals("PLAYERBASE"))
            {
                playerBase = inventory;
            }
        }
        // Removes one unit of whatever item sits at position 1 of the player base.
        Slot itemGold = playerBase.GetSlotByPosition(1);
        string itemGoldId = itemGold.itemId;
        callRemove.SourceInventoryId = playerBase.id;
        callRemove.ItemId = itemGold.itemId;
        callRemove.Quantity = 1;
        callRemove.Time = timeController.GetServerTimestamp();
        // Count is taken before the call. Success needs the item gone from every slot and the
        // count one lower, for example 5 before and 4 after.
        int numItems = playerBase.Count();
        callRemove.Call((CallBase callObject) =>
        {
            Slot slot = playerBase.GetSlotByItemId(itemGoldId);
            int count = playerBase.Count();
            if (slot == Slot.NullSlot && (numItems - 1) == count)
            {
                IntegrationTest.Pass();
            }else
            {
                IntegrationTest.Fail();
            }
        }, (CallBase callObject) => { IntegrationTest.Fail(); }
        );
    }
}
