/*
 * Registers a guest user with the server and, once that succeeds, asks the server to evolve the
 * local player's main character. The integration test passes only if both calls report success.
 * Start resolves the call objects from the scene's Zenject container, so a SceneContext must be
 * present in the scene. dynamicData is the one dependency that comes only from injection.
 */
using UnityEngine;
using zaltanix.coreserver.controllers;
using System;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using zaltanix.corebase.user;
using zaltanix.corebase.Hero;
using Zenject;
using zaltanix.corebase;

/// <summary>
/// Registers a guest and then evolves its main character in DoCallTest.
/// </summary>
public class CallCharacterTest : MonoBehaviour  {
    [Inject]
    public IWebCallEngine webEngine;
    [Inject]
    public ServerTimeController timeController;
    [Inject(Id = "localplayer")]
    public IGameDynamicModel dynamicData;

    private CallUserRegister callRegister;
    private CallCharacterEvolve callCharacterEvolve;
    private UserController player;

    

    private void Start()
    {
        SceneContext sceneContext = FindObjectOfType<SceneContext>();
        DiContainer container = sceneContext.Container;
        callRegister = container.Resolve<CallUserRegister>();
        callCharacterEvolve = container.Resolve<CallCharacterEvolve>(); 
        player = container.Resolve<UserController>();
        timeController = container.Resolve<ServerTimeController>();
        callRegister.device = "EDITOR TEST DEVICE";
        callRegister.Call(
            (CallBase callObject) => {
                CallUserRegister callObjectUserRegister = ((CallUserRegister)callObject);
                // Registration counts as successful only when the nick starts with "guest" and a
                // non-empty session came back; otherwise the chain stops here.
                if (!player.GetNick().StartsWith("guest") || string.IsNullOrEmpty(callObjectUserRegister.session))
                {
                    IntegrationTest.Fail();
                }else
                {
                    DoCallTest();
                }
            },(CallBase callObject) => { IntegrationTest.Fail(); }
        );
    }

    private void DoCallTest()
    {
        callCharacterEvolve.CharacterId = dynamicData.GetMainCharacter().id;
        // Server time, not device time, stamps the evolve request.
        callCharacterEvolve.Time = timeController.GetServerTimestamp();
        callCharacterEvolve.Call((CallBase callObject) => { IntegrationTest.Pass(); }, (CallBase callObject) => { IntegrationTest.Fail(); });
    }
}
