/*
 * Registers scene-level Zenject bindings: the inspector-assigned GameController, gameplay systems
 * as single instances, and server call classes. FarmSystem is not a separate object: requests for
 * it are answered by the single AirportSystem instance, so both names share one state.
 */
using Zaltanix.Airport;
using UnityEngine;
using Zenject;
using zaltanix.coreserver.calls.inapp;

namespace zaltanix.idlecats
{
    public class DIGameSceneInstaller : MonoInstaller
    {
        #region -- Member Functions ------------------------------------------------------------------

        public GameController gameController;

        #endregion
        #region -- Public Methods --------------------------------------------------------------------

        public override void InstallBindings()
		{
			Container.Bind<GameController>().FromInstance(gameController).AsSingle();
			Container.Bind<CharacterSystem>().AsSingle();
			// FromResolve looks up the AirportSystem binding, so a FarmSystem request returns the
			// single AirportSystem rather than a new object.
			Container.Bind<FarmSystem>().To<AirportSystem>().FromResolve();
			Container.Bind<AirportSystem>().AsSingle();
			Container.Bind<MapSystem>().AsSingle();
			Container.Bind<SelectSystem>().AsSingle();
			Container.Bind<DroneSystem>().AsSingle();

			// These calls have no scope, so each injection gets a fresh instance.
			Container.Bind<CallLevelUpPremium>();
			Container.Bind<CallDroneClaim>();
			Container.Bind<CallDroneKill>();
			Container.Bind<CallClaimInapp>();
			Container.Bind<CallConsumeBoost>();
			Container.Bind<CallClaimVideoPrize>();
		}

		#endregion
	}
}
