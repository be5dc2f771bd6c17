/*
 * Integration test for item handling after a live user registration. It subscribes to sync errors,
 * registers a user, and on success runs a coroutine that builds Item and Inventory objects from
 * the local player's dynamic model and then crafts an item. Every check reports through Fail,
 * which also sets _failed. Each coroutine step checks that flag after it yields, so a failure
 * stops the sequence before Pass. A SyncErrorEvent at any time fails the test the same way.
 */
using zaltanix;
using zaltanix.corebase;
using zaltanix.coreserver.calls.user;
using System;
using System.Collections;
using Zenject;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using UnityEngine;

[IntegrationTest.TimeoutAttribute(30)]
[IntegrationTest.DynamicTest("TestItem")]
public class TestItem : MonoBehaviour
{
    private ItemSystem _itemSystem;
    private IWarehouse<Item> _itemWarehouse;
    private IWarehouse<Inventory> _inventoryWarehouse;
    private IGameDynamicModel _gameDynamicModel;
    private IGameStaticModel _gameStaticModel;
    private DiContainer _container;
    private IMessageBusGlobalSubscriber _messageBus;

    private bool _failed;

    /// <summary>
    /// Looked up in DoTest from the dynamic model's PLAYERBASE and EQUIPMENT inventories; used as
    /// source and target by the slot tests.
    /// </summary>
    private Inventory inventory;
    private Inventory equipment;

    private void Start()
    {
        SceneContext sceneContext = FindObjectOfType<SceneContext>();
        _container = sceneContext.Container;

        TestRegister();
    }

    private void TestRegister()
    {
        _messageBus = _container.Resolve<IMessageBusGlobalSubscriber>();
        _messageBus.SubscribeToGlobalBus<SyncErrorEvent>(OnSyncError);

        CallUserRegister call = _container.Resolve<CallUserRegister>();
        // Appending the current UTC time gives each run a different device string.
        call.device = "EDITOR TEST DEVICE-" + DateTime.UtcNow;

        // The item tests start only in the success callback, after registration has completed.
        call.Call(o =>
        {
            StartCoroutine(DoTest());
        }, o =>
        {
            IntegrationTest.Fail("Login error");
        });
    }

    private void OnSyncError(IMessageBusEvent busEvent)
    {
        Fail("Sync error");
    }

    private IEnumerator DoTest()
    {
        _itemSystem = _container.Resolve<ItemSystem>();
        _itemWarehouse = _container.Resolve<IWarehouse<Item>>();
        _inventoryWarehouse = _container.Resolve<IWarehouse<Inventory>>();
        // Resolved by the id "localplayer", so the container must bind IGameDynamicModel with that
        // id.
        _gameDynamicModel = _container.Resolve<IGameDynamicModel>("localplayer");
        _gameStaticModel = _container.Resolve<IGameStaticModel>();

        // Must run before the inventory lookups below, which read from the warehouses it fills.
        InitWarehouses();

        InventoryDynamicModel playerInventoryModel = _gameDynamicModel.GetInventoryByTemplateId("PLAYERBASE");
        inventory = _inventoryWarehouse.Find(playerInventoryModel.id);

        InventoryDynamicModel equipmentInventoryModel = _gameDynamicModel.GetInventoryByTemplateId("EQUIPMENT");
        equipment = _inventoryWarehouse.Find(equipmentInventoryModel.id);

        // Waits for the whole crafting coroutine, including its half-second wait, before checking
        // _failed.
        yield return StartCoroutine(TestCraftItem());
        if (_failed) yield break;

        //draining time
        yield return new WaitForSeconds(1);
        // A sync error raised during the wait calls Fail, so this check keeps Pass from following
        // it.
        if (_failed) yield break;

        IntegrationTest.Pass();
    }

    /// <summary>
    /// Items are registered and resolved before inventories, so the item warehouse is already
    /// filled when each Inventory.Init receives it. Each object comes fresh from the container and
    /// is keyed by its dynamic id.
    /// </summary>
    private void InitWarehouses()
    {
        foreach (string itemDynamicId in _gameDynamicModel.Items)
        {
            ItemDynamicModel itemDynamicModel = _gameDynamicModel.GetItem(itemDynamicId);
            ItemStaticModel itemConfig = _gameStaticModel.GetItem(itemDynamicModel.templateId);

            Item item = _container.Resolve<Item>();
            item.Init(itemConfig, itemDynamicModel);
            _itemWarehouse.Register(itemDynamicId, item);
        }
        _itemWarehouse.ResolvePending();

        foreach (string inventoryDynamicId in _gameDynamicModel.Inventories)
        {
            InventoryDynamicModel inventoryModel = _gameDynamicModel.GetInventory(inventoryDynamicId);
            InventoryStaticModel inventoryConfig = _gameStaticModel.GetInventory(inventoryModel.templateId);

            Inventory inventory = _container.Resolve<Inventory>();
            inventory.Init(inventoryConfig, inventoryModel, _itemWarehouse, _gameDynamicModel);
            _inventoryWarehouse.Register(inventoryDynamicId, inventory);
        }
        _inventoryWarehouse.ResolvePending();
    }

    private IEnumerator TestMove()
    {
        // Moves the item in slot 0 of the player inventory to slot 2 of the equipment and expects
        // that same Item object there 0.2 s later. Any code other than ErrorCodes.ItemsNone fails
        // at once.
        Item originalItem = inventory.GetItemBySlotPosition(0);

        int error = _itemSystem.Move(inventory.Id, 0, equipment.Id, 2);
        if (error != ErrorCodes.ItemsNone)
        {
            Fail($"TestMove error: {error}");
            yield break;
        }

        yield return new WaitForSeconds(0.2f);

        Item item = equipment.GetItemBySlotPosition(2);
        if (item != originalItem)
        {
            Fail($"TestMove not same item");
        }

        yield return new WaitForSeconds(0.2f);
    }

    private IEnumerator TestSwap()
    {
        Item originalItem = inventory.GetItemBySlotPosition(1);

        // Swaps slots 1 and 3 within the player inventory; the item first in slot 1 must
        // afterwards sit in slot 3.
        int error = _itemSystem.Swap(inventory.Id, 1, 3);
        if (error != ErrorCodes.ItemsNone)
        {
            Fail($"TestSwap error: {error}");
            yield break;
        }

        yield return new WaitForSeconds(0.2f);

        Item item = inventory.GetItemBySlotPosition(3);
        if (item != originalItem)
        {
            Fail($"TestSwap not same item");
        }

        yield return new WaitForSeconds(0.2f);
    }

    private IEnumerator TestRemove()
    {
        Item originalItem = inventory.GetItemBySlotPosition(2);

        // Removes the item's full quantity, so the slot must read null afterwards.
        int error = _itemSystem.Remove(inventory.Id, 2, originalItem.Quantity);
        if (error != ErrorCodes.ItemsNone)
        {
            Fail($"TestSwap error: {error}");
            yield break;
        }

        yield return new WaitForSeconds(0.2f);

        Item item = inventory.GetItemBySlotPosition(2);
        if (item != null)
        {
            Fail($"TestSwap item shouldn't be in the slot");
        }

        yield return new WaitForSeconds(0.2f);
    }

    private IEnumerator TestImprove()
    {
        Inventory inventoryModel = _inventoryWarehouse.Find("CRAFTING");
        Item item = inventoryModel.GetItemBySlotPosition(0);

        // Improves the first item of the inventory with id CRAFTING; it passes only if the same
        // Item reports level 2 half a second later.
        int error = _itemSystem.ImproveItem(item.Id, inventoryModel, null);
        if (error != ErrorCodes.ItemsNone)
        {
            Fail($"TestSwap error: {error}");
            yield break;
        }

        yield return new WaitForSeconds(0.5f);

        if (item.Level != 2)
        {
            Fail($"TestImprove item level should be 2");
        }
    }

    private IEnumerator TestCraftItem()
    {
        Inventory inventoryModel = _inventoryWarehouse.Find("CRAFTING");
        ItemStaticModel itemModel = _gameStaticModel.GetItem("ITEM_CRAFTING_2");

        // Crafts from the ITEM_CRAFTING_2 template into the CRAFTING inventory. Only the returned
        // error code is checked, then the half-second wait runs.
        int error = _itemSystem.CraftItem(itemModel.id, inventoryModel, null, 1);
        if (error != ErrorCodes.ItemsNone)
        {
            Fail($"TestSwap error: {error}");
            yield break;
        }

        yield return new WaitForSeconds(0.5f);
    }

    private void Fail(string text)
    {
        IntegrationTest.Fail(text);

        // Setting the flag lets running coroutines see the failure at their next check.
        _failed = true;
    }
}
