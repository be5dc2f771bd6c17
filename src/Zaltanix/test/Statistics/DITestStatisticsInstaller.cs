/*
 * Zenject bindings for the statistics tests: one shared static model, the local player's dynamic
 * model under the "localplayer" id, and the progress warehouse. The tests inject IGameDynamicModel
 * with that same id, so the two must match.
 */
using zaltanix.corebase;
using Zaltanix.Game.Warehouses;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zenject;

namespace Zaltanix.Test.Statistics
{
    public class DITestStatisticsInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IGameStaticModel>().To<GameStaticModel>().AsSingle();
            Container.Bind<IGameDynamicModel>().WithId("localplayer").To<GameDynamicModel>().AsSingle();
            Container.Bind<IWarehouse<Progress>>().To<ProgressWarehouse>().AsSingle();
        }
    }
}
