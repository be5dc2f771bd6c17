/*
 * Drives one building through its server lifecycle as a single chain of callbacks: guest
 * registration, construction of a "HOUSE", finishing its level-up, an instant level-up, a boost,
 * production and collection. Each step resolves a fresh call object from the scene's Zenject
 * container and fills its id and time. It starts the next step only from its success callback,
 * after checking the local dynamic model. Any failure callback or failed check ends the test with
 * Fail, and the building id reported by the server calls is handed from step to step. Only the
 * collect step calls Pass.
 */
using UnityEngine;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.calls.buildingservice;
using zaltanix.buildings;
using System;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.calls.user;
using zaltanix.corebase.user;
using zaltanix.corebase;
using zaltanix.coreserver.calls;

public class TestCallCreate : MonoBehaviour  {
    /// <summary>
    /// Marked for injection, though Start and CreateHouse also resolve their own instances from the
    /// container.
    /// </summary>
    [Zenject.Inject]
    public IWebCallEngine webEngine;
    [Zenject.Inject]
    public CallCreate callBuild;
    [Zenject.Inject]
    public ServerTimeController timeController;
    private CallUserRegister callRegister;
    private UserController player;

    private void Start()
    {
        // FindObjectOfType returns null when no SceneContext is in the scene, and reading
        // Container then throws.
        Zenject.SceneContext sceneContext = FindObjectOfType<Zenject.SceneContext>();
        Zenject.DiContainer container = sceneContext.Container;
        callRegister = container.Resolve<CallUserRegister>();
        player = container.Resolve<UserController>();
        timeController = container.Resolve<ServerTimeController>();
        callRegister.device = "EDITOR TEST DEVICE";
        // Goes on only when the nick has the "guest" prefix and a session was returned; a
        // non-guest nick or an empty session fails.
        callRegister.Call(
            (CallBase callObject) => {
                CallUserRegister callObjectUserRegister = ((CallUserRegister)callObject);
                if (!player.GetNick().StartsWith("guest") || string.IsNullOrEmpty(callObjectUserRegister.session))
                {
                    IntegrationTest.Fail();
                }else
                {
                    CreateHouse();
                }
            },(CallBase callObject) => { IntegrationTest.Fail(); }
        );
    }

    /// <summary>
    /// Creates a building from the "HOUSE" template under the id "House1" and confirms the local
    /// model now holds it under the buildingId the call reports.
    /// </summary>
    private void CreateHouse()
    {
        Zenject.SceneContext sceneContext = FindObjectOfType<Zenject.SceneContext>();
        Zenject.DiContainer container = sceneContext.Container;
        CallCreate callBuild = container.Resolve<CallCreate>();
        callBuild.StaticId = "HOUSE";
        callBuild.Id = "House1";
        callBuild.Time = (int)TestUtil.UnixTimestampFromDateTime(DateTime.Now.Subtract(TimeSpan.FromHours(1))); //subtract to be sure to give enough time too construct the building
        
        callBuild.Call((CallBase callObject) =>
        {
            var callBuilding = (CallCreate)callObject;
            // The lookup uses callBuilding.buildingId, not the "House1" string that was sent, so
            // the check follows whatever id the call reports.
            BuildingDynamicModel building = callBuilding.dynamicData.GetBuilding(callBuilding.buildingId);
            if (building != null)
            {
                DoFinishLevelUpTest(callBuilding.buildingId);
            }else
            {
                
                IntegrationTest.Fail();
            }
        }, (CallBase callObject) => { IntegrationTest.Fail(); }
        );
    }

    /// <summary>
    /// Finishes the level-up of the new building; its time is 10 later than the one-hour-back stamp
    /// used in the other steps.
    /// </summary>
    private void DoFinishLevelUpTest(string id)
    {
        Zenject.SceneContext sceneContext = FindObjectOfType<Zenject.SceneContext>();
        Zenject.DiContainer container = sceneContext.Container;
        CallFinishLevelUp finishLevelUp = container.Resolve<CallFinishLevelUp>();
        finishLevelUp.Id = id;
        finishLevelUp.Time = 10 + (int)TestUtil.UnixTimestampFromDateTime(DateTime.Now.Subtract(TimeSpan.FromHours(1))); //subtract to be sure to give enough time too construct the building to get 0 stored res

        finishLevelUp.Call((CallBase callObject) =>
        {
            
            var callFinish = (CallFinishLevelUp)callObject;
            // A successful callback here moves on with the building id the finish call reports,
            // without reading the model.
            if (callFinish != null)
            {
                DoLevelUpInstantlyTest(callFinish.buildingId);
            }else
            {
                
                IntegrationTest.Fail();
            }
        }, (CallBase callObject) => { IntegrationTest.Fail(); }
        );
    }

    /// <summary>
    /// Levels the building up instantly and requires the local model to show level 1 before
    /// boosting.
    /// </summary>
    private void DoLevelUpInstantlyTest(string id)
    {
        Zenject.SceneContext sceneContext = FindObjectOfType<Zenject.SceneContext>();
        Zenject.DiContainer container = sceneContext.Container;
        CallLevelUpInstantly callLevelUp = container.Resolve<CallLevelUpInstantly>();
        callLevelUp.Id = id;
        callLevelUp.Time = (int)TestUtil.UnixTimestampFromDateTime(DateTime.Now.Subtract(TimeSpan.FromHours(1))); //subtract to be sure to give enough time too construct the building to get 0 stored res
        callLevelUp.Call((CallBase callObject) =>
        {
            var building = callLevelUp.dynamicData.GetBuilding(callLevelUp.buildingId);
            if (building != null)
            {
                if(building.level == 1)
                {
                    DoBoostTest(id);
                }
                else
                {
                    IntegrationTest.Fail();
                }
            }
            else
            {

                IntegrationTest.Fail();
            }
        }, (CallBase callObject) => { IntegrationTest.Fail(); }
        );
    }

    /// <summary>
    /// Boosts the building and moves on only when the model's bIsBoosted flag reads 1 after the
    /// call.
    /// </summary>
    private void DoBoostTest(string id)
    {
        Zenject.SceneContext sceneContext = FindObjectOfType<Zenject.SceneContext>();
        Zenject.DiContainer container = sceneContext.Container;
        CallBoost callBoost = container.Resolve<CallBoost>();
        callBoost.Id = id;
        callBoost.Time = (int)TestUtil.UnixTimestampFromDateTime(DateTime.Now.Subtract(TimeSpan.FromHours(1))); //subtract to be sure to give enough time too construct the building to get 0 stored res
        callBoost.Call((CallBase callObject) =>
        {
            // Looks the building up by the id passed in, where the other steps use the id the call
            // reports.
            var building = callBoost.dynamicData.GetBuilding(id);
            if (building != null)
            {
                if (building.bIsBoosted == 1)
                {
                    DoProduceTest(id);
                }
                else
                {
                    IntegrationTest.Fail();
                }
            }
            else
            {

                IntegrationTest.Fail();
            }
        }, (CallBase callObject) => { IntegrationTest.Fail(); }
        );
    }

    /// <summary>
    /// Produces with a time 30 past the server's current timestamp, unlike the other steps, which
    /// use device time shifted one hour back. Stored resources must then equal exactly 6 for the
    /// chain to continue.
    /// </summary>
    private void DoProduceTest(string id)
    {
        Zenject.SceneContext sceneContext = FindObjectOfType<Zenject.SceneContext>();
        Zenject.DiContainer container = sceneContext.Container;
        CallProduce callProduce = container.Resolve<CallProduce>();
        callProduce.Id = id;
        callProduce.Time = timeController.GetServerTimestamp()+30;
        callProduce.Call((CallBase callObject) =>
        {
            var building = callProduce.dynamicData.GetBuilding(callProduce.buildingId);

            if (building != null)
            {
                // The comparison is exact, so 5 or 7 stored units both fail.
                if (building.storedResources == 6)
                {
                    DoCollectTest(id);
                }
                else
                {
                    IntegrationTest.Fail();
                }
            }
            else
            {

                IntegrationTest.Fail();
            }
        }, (CallBase callObject) => { IntegrationTest.Fail(); }
            );
    }

    /// <summary>
    /// Collects the building's production; the test passes only if stored resources drop to 0
    /// afterwards, which is the only Pass in the chain.
    /// </summary>
    private void DoCollectTest(string id)
    {
        Zenject.SceneContext sceneContext = FindObjectOfType<Zenject.SceneContext>();
        Zenject.DiContainer container = sceneContext.Container;
       CallCollect callCollect = container.Resolve<CallCollect>();
        callCollect.Id = id;
        callCollect.Time = (int)TestUtil.UnixTimestampFromDateTime(DateTime.Now.Subtract(TimeSpan.FromHours(1))); //subtract to be sure to give enough time too construct the building to get 0 stored res
        callCollect.Call((CallBase callObject) =>
        {
            var building = callCollect.dynamicData.GetBuilding(callCollect.buildingId);

            if (building != null)
            {
                if (building.storedResources == 0)
                {
                    IntegrationTest.Pass();
                }
                else
                {
                    IntegrationTest.Fail();
                }
            }
            else
            {

                IntegrationTest.Fail();
            }
        }, (CallBase callObject) => { IntegrationTest.Fail(); }
        );
    }
}
