using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Statistics;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Frameworks.Statistics;
using Zaltanix.Game.Warehouses;
using Zenject;

namespace Zaltanix.Game.Installers
{
    /// <summary>
    /// The template game's models: its static data and the local player's data, one of each for
    /// their interfaces and their own types; and the framework's systems its scenes use: the
    /// player's statistics, analytics, assertions and the resources of the bundles.
    /// </summary>
    public class DIGameTemplateInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<GameStaticModel>().To<GameStaticModel>().AsSingle();
            Container.BindAllInterfacesAndSelf<GameDynamicModel>().WithId("localplayer").To<GameDynamicModel>().AsSingle();

            Container.Bind<IWarehouse<Statistic>>().To<StatisticsWarehouse>().FromResolve();
            Container.Bind<StatisticsWarehouse>().AsSingle();
            Container.BindFactory<StatisticsDynamicModel, Statistic, Statistic.Factory>();
            Container.Bind<IStatisticsProvider>().To<StatisticsSystem>().AsSingle();

            Container.BindAllInterfacesAndSelf<GameAnalyticsProvider>().To<GameAnalyticsProvider>().AsSingle();
            Container.Bind<IAssertionSystem>().To<AssertionSystem>().AsSingle();
            Container.Bind<IAssetProvider>().To<BundlesAssetProvider>().AsSingle();
        }
    }
}
