/*
 * Integration test for the player inbox. It subscribes to sync error events and registers a new
 * device; on success, DoTest logs the message count and the first message's title, sender, loot
 * and the gold and gem balances, then claims that message. It also logs every id in sorted order
 * with its expiration, waits a second and passes unless OnSyncError or another Fail call has set
 * _failed. The class also holds building coroutines that share the same Fail and _failed handling:
 * each creates a building from a template id, waits 0.2 s, checks the warehouse entry and stops at
 * the first error code other than BuildingsNone.
 */
using UnityEngine;
using System.Collections;
using NUnit.Framework;
using Zenject;
using System;
using System.Collections.Generic;
using zaltanix.buildings;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using zaltanix.coreserver.calls.inbox;
using UnityEngine.Windows;
using System.Resources;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Kernel.Warehouses;
using zaltanix.core.model.character;
using zaltanix.corebase.character;
using ErrorCodes = zaltanix.ErrorCodes;

[IntegrationTest.Timeout(60)]
[IntegrationTest.DynamicTest("TestInBox")]
public class TestInBox: MonoBehaviour 
{
    /// <summary>
    /// DoTest overwrites this with a value resolved from the scene container after registration.
    /// </summary>
    [Inject]
    private CoreInBoxSystem coreInBoxSystem;
    
     [Inject]
    private UserController _userController;
        
    /// <summary>
    /// Used by the building coroutines for create, build, finish, boost and collect calls, which
    /// return ErrorCodes values.
    /// </summary>
    private BuildingSystem _buildingSystem;
    private IWarehouse<Building> _buildingWarehouse;
    private DiContainer _container;
    /// <summary>
    /// Any failure source sets this, and DoTest checks it once just before passing.
    /// </summary>
    private bool _failed;
    private IMessageBusGlobalSubscriber _messageBus;
    private IGameDynamicModel _gameDynamicModel;
    private IGameStaticModel _gameStaticModel;
    private IWarehouse<Character> _characterWarehouse;
    private ICharacterFactory<Character, CharacterStaticModel, CharacterDynamicModel> _characterFactory;

    private void Start ()
    {
        SceneContext sc = FindObjectOfType<SceneContext>();
        _container = sc.Container;
        
        // Cleared before registration so that only failures from this run can block Pass.
        _failed = false;
        
        TestRegister();
    }
    
    private void TestRegister()
    {
        _messageBus = _container.Resolve<IMessageBusGlobalSubscriber>();
        // Subscribing before the register call means sync errors raised during registration or the
        // inbox flow also fail the test.
        _messageBus.SubscribeToGlobalBus<zaltanix.corebase.SyncErrorEvent>(OnSyncError);
        
        CallUserRegister callUserRegister = _container.Resolve<CallUserRegister>();
        // Random.Range with int bounds returns 0 to 999, so two runs started in the same second
        // still usually get different device strings.
        callUserRegister.device = "EDITOR TEST DEVICE-" + System.DateTime.UtcNow + "-" + UnityEngine.Random.Range(0, 1000);
        
        callUserRegister.Call((CallBase callObject) =>
        {
            StartCoroutine(DoTest());
        }, (CallBase callObject) =>
        {
            IntegrationTest.Fail("Login error");
        });
    }

    /// <summary>
    /// Any SyncErrorEvent fails the test; the event's contents are not inspected.
    /// </summary>
    private void OnSyncError(IMessageBusEvent busEvent)
    {
        Fail("Sync error");
    }

    private IEnumerator DoTest()
    {

        // Resolved by the binding id "localplayer".
        _gameDynamicModel = _container.Resolve<IGameDynamicModel>("localplayer");
        _userController = _container.Resolve<UserController>();

        coreInBoxSystem = _container.Resolve<CoreInBoxSystem>();
        
        Debug.Log("MessageCount " + coreInBoxSystem.GetMessageCount());
        
        List<string> messages = coreInBoxSystem.GetMessagesIds();
        // With an empty inbox the claim step is skipped, and the test can still pass.
        if (messages.Count > 0)
        {
            Debug.Log("MESSAGE index0 = " + messages[0]);
			
            // The first id in GetMessagesIds order is used, not the first in sorted order.
            Message message = coreInBoxSystem.GetMessage(messages[0]);
            
            Debug.Log("TITULO " + message.title.GetText());
            Debug.Log("FROM: " + message.from);
            Debug.Log("LOOT " + message.body.loot.Length);
            for (int i = 0; i < message.body.loot.Length; i++)
            {
                Debug.Log("LOOT " + message.body.loot[i].json + "  " + message.body.loot[i].value);
            }
            
            // Balances are logged before the claim so they can be compared with the values that
            // OnClaimOk or OnClaimError log afterwards.
            Debug.Log("GOLD " + _userController.GetResourceAmount("gold"));
            Debug.Log("GEM " + _userController.GetResourceAmount("gems"));
            
            
            // The result arrives through the callbacks. Neither callback calls Fail, so a claim
            // error shows only in the log.
            coreInBoxSystem.Claim(message.id, OnClaimOk, OnClaimError);
        }
        
        List<string> sorted = coreInBoxSystem.GetSortedMessagesIds();
        for (int i = 0; i < sorted.Count; i++)
        {
            Debug.Log("SORTED ID " + sorted[i] + "  EXPIRATION " + coreInBoxSystem.GetMessage(sorted[i]).expiration);
        }
        
        
        // The one-second wait gives the claim reply and any sync error time to arrive before
        // _failed is checked.
        yield return new WaitForSeconds(1);
        if (_failed) yield break;
        
        IntegrationTest.Pass();
    }
    
     /// <summary>
     /// Logs the balances after a successful claim so the effect of the loot can be read from the
     /// log.
     /// </summary>
     private void OnClaimOk(CallInBoxClaim call)
     {
         Debug.Log("CLAIM OK");
         Debug.Log("GOLD " + _userController.GetResourceAmount("gold"));
         Debug.Log("GEM " + _userController.GetResourceAmount("gems"));
     }
        
     /// <summary>
     /// Logs the server error code and the balances; the test is not failed here.
     /// </summary>
     private void OnClaimError(CallInBoxClaim call)
     {
         Debug.Log("CLAIM ERROR " + call.errorCode);
         Debug.Log("GOLD " + _userController.GetResourceAmount("gold"));
         Debug.Log("GEM " + _userController.GetResourceAmount("gems"));
     }
    
    
    /// <summary>
    /// Creates a "TOWER" building, waits for its build to complete, finishes it, then starts a
    /// second build from its current level. It expects the building to be building again at level
    /// 1.
    /// </summary>
    private IEnumerator TestBuild()
    {
        string templateId = "TOWER";
        
        string buildingId = _buildingSystem.GetNewBuildingId(templateId);
        
        int error = _buildingSystem.Create(buildingId, templateId, true);
        
        if (error != ErrorCodes.BuildingsNone)
        {
            Fail("TestBuild Create error: " + error);
            yield break;
        }
        
        //Delay until building is created
        yield return new WaitForSeconds(0.2f);
        
        Building building = _buildingWarehouse.Find(buildingId);
        
        // The lookup must return the same id and template that were requested.
        if (building == null || building.Id != buildingId || building.TemplateId != templateId)
        {
            Fail("TestBuild Invalid building");
            yield break; //Abort
        }

        // Each frame it yields and then calls UpdateTime, and it stops once the building is no
        // longer building or CheckBuildCompletion reports completion.
        while (building.IsBuilding && !_buildingSystem.CheckBuildCompletion(building.Id))
        {
            yield return null;
            _buildingSystem.UpdateTime();
        }
        
        error = _buildingSystem.FinishBuild(buildingId, true);
        
        if (error != ErrorCodes.BuildingsNone)
        {
            Fail("TestBuild Finish error: " + error);
            yield break;
        }
        
        //Delay until building is finished
        yield return new WaitForSeconds(0.2f);
        
        //Second build
        error = _buildingSystem.Build(buildingId, building.Level, true);
        
        // These checks read the Building instance fetched earlier, so they pass only if that
        // object reflects the second build.
        if (error != ErrorCodes.BuildingsNone || building.IsBuilding == false || building.Level != 1)
        {
            Fail("TestBuild Build error: " + error + ", isBuilding: " + building.IsBuilding + ", level: " + building.Level);
            yield break;
        }
        
        //Delay until building is created
        yield return new WaitForSeconds(0.2f);
    }
    
    /// <summary>
    /// Creates and finishes a "TEST_MINE" building the same way as TestBuild, boosts its
    /// production, waits a second, and requires CollectResources to return more than zero.
    /// </summary>
    private IEnumerator TestCollect()
    {
        string templateId = "TEST_MINE";
        
        string buildingId = _buildingSystem.GetNewBuildingId(templateId);
        
        int error = _buildingSystem.Create(buildingId, templateId, true);
        
        if (error != ErrorCodes.BuildingsNone)
        {
            Fail("TestCollect Create error: " + error);
            yield break;
        }
        
        //Delay until building is created
        yield return new WaitForSeconds(0.2f);
        
        Building building = _buildingWarehouse.Find(buildingId);
        
        if (building == null || building.Id != buildingId || building.TemplateId != templateId)
        {
            Fail("TestCollect Invalid building");
            yield break; //Abort
        }

        while (building.IsBuilding && !_buildingSystem.CheckBuildCompletion(building.Id))
        {
            yield return null;
            _buildingSystem.UpdateTime();
        }
        
        error = _buildingSystem.FinishBuild(buildingId, true);
        
        if (error != ErrorCodes.BuildingsNone)
        {
            Fail("TestCollect Finish error: " + error);
            yield break;
        }
        
        //Delay until building is finished
        yield return new WaitForSeconds(0.2f);
        
        error = _buildingSystem.BoostProduction(buildingId);
        
        if (error != ErrorCodes.BuildingsNone)
        {
            Fail("TestCollect Finish error: " + error);
            yield break;
        }

        yield return new WaitForSeconds(1);
        
        // A result of zero or below counts as failure.
        int resourcesCollected = _buildingSystem.CollectResources(buildingId);
        
        if (resourcesCollected <= 0)
        {
            Fail("TestCollect resourcesCollected: " + resourcesCollected);
            yield break;
        }
    }
    
     /// <summary>
     /// CreateInstantly must leave a building that is not in the building state after the 0.2 s
     /// wait.
     /// </summary>
     private IEnumerator TestCreateInstantly()
    {
        Debug.LogWarning("TestCreateInstantly");
        
        string templateId = "SAWMILL";
        
        string buildingId = _buildingSystem.GetNewBuildingId(templateId);
        
        int error = _buildingSystem.CreateInstantly(buildingId, templateId, true);
        
        if (error != ErrorCodes.BuildingsNone)
        {
            Fail("TestCreateInstantly Create error: " + error);
            yield break;
        }
        
        //Delay until building is created
        yield return new WaitForSeconds(0.2f);
        
        Building building = _buildingWarehouse.Find(buildingId);
        
        if (building == null || building.Id != buildingId || building.TemplateId != templateId || building.IsBuilding)
        {
            Fail("TestCreateInstantly Invalid building");
            yield break; //Abort
        }
    }
    
    /// <summary>
    /// Creates a "TEST_MINE" building and calls FinishBuildInstantly right after the warehouse
    /// check, without waiting for the build to complete.
    /// </summary>
    private IEnumerator TestFinishBuildInstantly()
    {
        Debug.LogWarning("TestFinishBuildInstantly");
        
        string templateId = "TEST_MINE";
        
        string buildingId = _buildingSystem.GetNewBuildingId(templateId);
        
        int error = _buildingSystem.Create(buildingId, templateId, true);
        
        if (error != ErrorCodes.BuildingsNone)
        {
            Fail("TestFinishBuildInstantly Create error: " + error);
            yield break;
        }
        
        //Delay until building is created
        yield return new WaitForSeconds(0.2f);
        
        Building building = _buildingWarehouse.Find(buildingId);
        
        if (building == null || building.Id != buildingId || building.TemplateId != templateId)
        {
            Fail("TestFinishBuildInstantly Invalid building");
            yield break; //Abort
        }
        
        error = _buildingSystem.FinishBuildInstantly(buildingId, true);
        
        if (error != ErrorCodes.BuildingsNone)
        {
            Fail("TestFinishBuildInstantly Finish error: " + error);
            yield break;
        }
    }

    /// <summary>
    /// Reports the failure and records it so that DoTest's final check skips Pass.
    /// </summary>
    private void Fail(string text)
    {
        IntegrationTest.Fail(text);
        _failed = true;
    }
}
