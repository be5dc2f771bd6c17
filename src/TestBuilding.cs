/*
 * Integration test for the building system. It first registers a new user with the server, and
 * only on success runs four scenarios in order: build and upgrade, collect after a production
 * boost, instant creation, and instant finish. Its services come from the scene's Zenject
 * container, and the character warehouse is initialized before the building system. Every scenario
 * failure goes through Fail, which reports to IntegrationTest and sets _failed, and DoTest checks
 * that flag after each step to stop the chain. A sync error on the global message bus fails the
 * test at any time.
 */
using System.Collections;
using zaltanix;
using zaltanix.buildings;
using zaltanix.core.global.game;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using zaltanix.game;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;
using static IntegrationTest;

/// <summary>
/// The whole run, including the server call and the build waits, must finish within the 60-second
/// timeout.
/// </summary>
[DynamicTest("TestBuilding")]
[Timeout(60f)]
public class TestBuilding : MonoBehaviour
{
    private BuildingSystem _buildingSystem;
    private IWarehouse<Building> _buildingWarehouse;
    private DiContainer _container;
    /// <summary>
    /// Set by Fail and read by DoTest between steps, so later scenarios are skipped once one has
    /// failed.
    /// </summary>
    private bool _failed;

    private IMessageBusGlobalSubscriber _messageBus;
    private IGameDynamicModel _gameDynamicModel;
    private IGameStaticModel _gameStaticModel;
    private IWarehouse<zaltanix.core.model.character.Character> _characterWarehouse;
    private ICharacterFactory<zaltanix.core.model.character.Character, zaltanix.core.model.character.CharacterStaticModel, zaltanix.core.model.character.CharacterDynamicModel> _characterFactory;
    

    private void Start()
    {
        // FindObjectOfType returns the first active SceneContext; with none in the scene, scene is
        // null and the next line throws.
        SceneContext scene = FindObjectOfType<SceneContext>();
        _container = scene.Container;
        _failed = false;
        TestRegister();
    }

    private void TestRegister()
    {
        _messageBus = _container.Resolve<IMessageBusGlobalSubscriber>();
        // Subscribed before the register call, so sync errors raised during login or later also
        // fail the test.
        _messageBus.SubscribeToGlobalBus<SyncErrorEvent>(OnSyncError);
        CallUserRegister login = _container.Resolve<CallUserRegister>();
        // The device string joins the UTC time and a random number from 0 to 999, so each run
        // registers a new device.
        login.device = "EDITOR TEST DEVICE-" + System.DateTime.UtcNow + "-" + Random.Range(0, 1000);
        // Scenarios start only from the success callback; the error callback calls
        // IntegrationTest.Fail directly and does not set _failed.
        login.Call(delegate (CallBase callObject)
        {
            StartCoroutine(DoTest());
        }, delegate (CallBase callObject)
        {
            IntegrationTest.Fail("Login error");
        });
    }

    /// <summary>
    /// The event content is ignored; any sync error fails the test.
    /// </summary>
    private void OnSyncError(Zaltanix.Messaging.IMessageBusEvent busEvent)
    {
        Fail("Sync error");
    }

    private IEnumerator DoTest()
    {
        // Services are resolved only after login succeeds, and the dynamic model is the one bound
        // under the "localplayer" id.
        _buildingSystem = _container.Resolve<BuildingSystem>();
        _buildingWarehouse = _container.Resolve<IWarehouse<Building>>();
        _gameDynamicModel = _container.Resolve<IGameDynamicModel>("localplayer");
        _gameStaticModel = _container.Resolve<IGameStaticModel>();
        _characterWarehouse = _container.Resolve<IWarehouse<zaltanix.core.model.character.Character>>();
        _characterFactory = _container.Resolve<ICharacterFactory<zaltanix.core.model.character.Character, zaltanix.core.model.character.CharacterStaticModel, zaltanix.core.model.character.CharacterDynamicModel>>();
        TaskInitWarehouses.InitCharacterWarehouse(_gameDynamicModel, _gameStaticModel, _characterWarehouse, _characterFactory);
        _buildingSystem.Init();

        // Each scenario runs to its end as a nested coroutine. A failing scenario just ends with
        // yield break, so the _failed check is what stops the chain.
        yield return StartCoroutine(TestBuild());
        if (_failed) yield break;

        yield return StartCoroutine(TestCollect());
        if (_failed) yield break;

        yield return StartCoroutine(TestCreateInstantly());
        if (_failed) yield break;

        yield return StartCoroutine(TestFinishBuildInstantly());
        if (_failed) yield break;

        // A last one-second wait, then a final _failed check, so a sync error that arrives in that
        // window prevents Pass.
        yield return new WaitForSeconds(1);
        if (_failed) yield break;
        Pass();
    }

    /// <summary>
    /// Creates a TOWER under a new id and waits for it to appear in the warehouse with a matching
    /// id and template. It then advances time until construction completes, finishes it, and starts
    /// the next build, expecting level 1 with IsBuilding set.
    /// </summary>
    private IEnumerator TestBuild()
    {
        string templateId = "TOWER";
        string buildingId = _buildingSystem.GetNewBuildingId(templateId);
        // Create returns an error code: ErrorCodes.BuildingsNone means success, and any other
        // value goes into the failure text.
        int error = _buildingSystem.Create(buildingId, templateId, true);
        if (error != ErrorCodes.BuildingsNone)
        {
            Fail("TestBuild Create error: " + error);
            yield break;
        }

        yield return new WaitForSeconds(0.2f);

        Building building = _buildingWarehouse.Find(buildingId);
        if (building == null || building.Id != buildingId || building.TemplateId != templateId)
        {
            Fail("TestBuild Invalid building");
            yield break;
        }

        // Polls once per frame, with UpdateTime running after each yield. The loop ends when
        // IsBuilding is false or CheckBuildCompletion reports completion; if neither happens it
        // runs until the timeout.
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

        yield return new WaitForSeconds(0.2f);

        // Build is passed the current level. The check reads the same building object found
        // earlier and expects level 1 and IsBuilding true after this call.
        error = _buildingSystem.Build(buildingId, building.Level, true);
        if (error != ErrorCodes.BuildingsNone || !building.IsBuilding || building.Level != 1)
        {
            Fail("TestBuild Build error: " + error + ", isBuilding: " + building.IsBuilding + ", level: " + building.Level);
            yield break;
        }

        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Repeats the create, wait and finish sequence with TEST_MINE, then boosts production and
    /// waits. CollectResources must then return a positive amount.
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

        yield return new WaitForSeconds(0.2f);

        Building building = _buildingWarehouse.Find(buildingId);
        if (building == null || building.Id != buildingId || building.TemplateId != templateId)
        {
            Fail("TestCollect Invalid building");
            yield break;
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

        yield return new WaitForSeconds(0.2f);

        error = _buildingSystem.BoostProduction(buildingId);
        if (error != ErrorCodes.BuildingsNone)
        {
            Fail("TestCollect Finish error: " + error);
            yield break;
        }

        // Allows one second of production before collecting; a result of zero or less fails.
        yield return new WaitForSeconds(1f);
        int resourcesCollected = _buildingSystem.CollectResources(buildingId);
        if (resourcesCollected <= 0)
        {
            Fail("TestCollect resourcesCollected: " + resourcesCollected);
            yield break;
        }
    }

    /// <summary>
    /// A SAWMILL made with CreateInstantly must be in the warehouse with IsBuilding already false
    /// after the short pause, with no time loop needed.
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

        yield return new WaitForSeconds(0.2f);

        Building building = _buildingWarehouse.Find(buildingId);
        if (building == null || building.Id != buildingId || building.TemplateId != templateId || building.IsBuilding)
        {
            Fail("TestCreateInstantly Invalid building");
            yield break;
        }
    }

    /// <summary>
    /// Creates a TEST_MINE the normal way and skips the time loop, calling FinishBuildInstantly as
    /// soon as the building is found.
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

        yield return new WaitForSeconds(0.2f);

        Building building = _buildingWarehouse.Find(buildingId);
        if (building == null || building.Id != buildingId || building.TemplateId != templateId)
        {
            Fail("TestFinishBuildInstantly Invalid building");
            yield break;
        }

        error = _buildingSystem.FinishBuildInstantly(buildingId, true);
        if (error != ErrorCodes.BuildingsNone)
        {
            Fail("TestFinishBuildInstantly Finish error: " + error);
            yield break;
        }
    }

    /// <summary>
    /// Scenario failures come through here so the flag is set together with the IntegrationTest
    /// report.
    /// </summary>
    private void Fail(string text)
    {
        IntegrationTest.Fail(text);
        _failed = true;
    }
}
