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
/// Registers a guest and then goes to DoCallTest, which does nothing, so no Pass or Fail is ever
/// reached after a successful register.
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
        // Resolved here but never called in the shown code.
        callCharacterEvolve = container.Resolve<CallCharacterEvolve>(); 
        player = container.Resolve<UserController>();
        timeController = container.Resolve<ServerTimeController>();
        callRegister.device = "EDITOR TEST DEVICE";
        callRegister.Call(
            (CallBase callObject) => {
                CallUserRegister callObjectUserRegister = ((CallUserRegister)callObject);
                if (!player.GetNick().StartsWith("guest") && !string.IsNullOrEmpty(callObjectUserRegister.session))
                {
                    IntegrationTest.Fail();
                }else
                {
                    DoCallTest();
                }
            },(CallBase callObject) => { IntegrationTest.Fail(); }
        );
    }

    /// <summary>
    /// Empty body: after registration the test neither passes nor fails.
    /// </summary>
    private void DoCallTest()
    {
    }
}
