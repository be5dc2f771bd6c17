using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Statistics;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Frameworks.Statistics;
using Zaltanix.Game.Warehouses;
using Zaltanix.Frameworks.MVC;
using Zenject;
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.gacha;
using zaltanix.inapp;
using Zaltanix.Core.Game.Base.Systems;

namespace Zaltanix.Game.Installers
{
    /// <summary>
    /// The template game's models (its static data and the local player's data, one of each for
    /// their interfaces and their own types), its systems (buildings, items, purchases, gacha,
    /// inbox, statistics, analytics, assertions, the resources of the bundles), and the domain
    /// objects its tasks make.
    /// </summary>
    public class DIGameTemplateInstaller : MonoInstaller
    {
        public PooledByTypeController pooledByTypeController;

        public override void InstallBindings()
        {
            // The project's models are the idle game's classes, which extend the template's: the
            // template's data fills them, and the screens they share with the idle game find them.
            Container.BindAllInterfacesAndSelf<zaltanix.idlecats.GameStaticModel>().To<zaltanix.idlecats.GameStaticModel>().AsSingle();
            Container.Bind<GameStaticModel>().To<zaltanix.idlecats.GameStaticModel>().FromResolve();
            Container.BindAllInterfacesAndSelf<zaltanix.idlecats.GameDynamicModel>().WithId("localplayer").To<zaltanix.idlecats.GameDynamicModel>().AsSingle();
            Container.Bind<zaltanix.idlecats.MusicSystem>().AsSingle();
            Container.Bind<PooledByTypeController>().FromInstance(pooledByTypeController).AsSingle();

            Container.Bind<BuildingSystem>().AsSingle();
            Container.Bind<ItemSystem>().AsSingle();
            Container.BindAllInterfacesAndSelf<NativeInAppSystem>().To<NativeInAppSystem>().AsSingle().NonLazy();
            Container.BindAllInterfacesAndSelf<InAppSystem>().To<InAppSystem>().AsSingle();
            Container.BindAllInterfacesAndSelf<InGameSystem>().To<InGameSystem>().AsSingle();
            Container.Bind<GachaSpinSystem>().AsSingle();
            Container.Bind<CoreInBoxSystem>().AsSingle();

            Container.Bind<Building>();
            Container.Bind<Item>();
            Container.Bind<Inventory>();
            Container.Bind<Player>();
            Container.Bind<ICharacterFactory<Character, CharacterStaticModel, CharacterDynamicModel>>().To<CharacterFactory>().AsSingle();
            Container.BindFactory<ChestModel, ChestFactory>();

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
