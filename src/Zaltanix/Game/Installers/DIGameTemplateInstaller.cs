using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Statistics;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Frameworks.Statistics;
using Zaltanix.Game.Warehouses;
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
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<GameStaticModel>().To<GameStaticModel>().AsSingle();
            Container.BindAllInterfacesAndSelf<GameDynamicModel>().WithId("localplayer").To<GameDynamicModel>().AsSingle();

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
