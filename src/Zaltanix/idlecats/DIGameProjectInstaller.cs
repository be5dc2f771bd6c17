/*
 * Registers project-wide Zenject bindings: the static game model, one local-player dynamic model
 * with its statistics warehouse, the save and music systems, and the save and load calls. The
 * dynamic model is created with the installer, so the "localplayer" bindings and the warehouse
 * bindings all resolve to that one object and share its state.
 */
using Zenject;
using Zaltanix.Frameworks.Statistics;
using Zaltanix.Game.Warehouses;
using Zaltanix.Core.Game.Base.Warehouses;

namespace zaltanix.idlecats
{
    public class DIGameProjectInstaller : MonoInstaller
    {
        #region -- Member Functions ------------------------------------------------------------------

        public SaveSystem saveSystem;
        private GameDynamicModel _gameDynamicModel = new GameDynamicModel();

        #endregion
        #region -- Public Methods --------------------------------------------------------------------

        public override void InstallBindings()
		{
			Container.Bind<corebase.IGameStaticModel>().To<GameStaticModel>().AsSingle();

			Container.Bind<GameStaticModel>().AsSingle();

			// Injections tagged "localplayer" get the shared field instance, while the untagged
			// binding below has no scope and so is transient, giving a new model on each
			// injection.
			Container.Bind<GameDynamicModel>().WithId("localplayer").FromInstance(_gameDynamicModel).AsCached();
			Container.Bind<GameDynamicModel>();
			Container.BindFactory<GameDynamicModel, GameDynamicModel.Factory>();

			Container.Bind<corebase.IGameDynamicModel>().WithId("localplayer").FromInstance(_gameDynamicModel).AsCached();
			Container.Bind<corebase.IGameDynamicModel>().To<GameDynamicModel>();

			// Both warehouse bindings hand out the shared model's own warehouse, so statistics
			// written through them show up in the local player's model.
			Container.Bind<IWarehouse<Statistic>>().FromInstance(_gameDynamicModel.statisticsWarehouse).AsCached();
			Container.Bind<StatisticsWarehouse>().FromInstance(_gameDynamicModel.statisticsWarehouse).AsCached();

			// saveSystem is assigned in the inspector; if it is left empty, the binding still
			// supplies that unset value.
			Container.Bind<SaveSystem>().FromInstance(saveSystem).AsSingle();
			Container.Bind<MusicSystem>().AsSingle();

			Container.Bind<CallSaveData>();
			Container.Bind<CallLoadData>();
		}

        #endregion
    }
}
