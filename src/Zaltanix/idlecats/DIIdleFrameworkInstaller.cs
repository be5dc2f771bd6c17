/*
 * Registers the framework's services with the scene's Zenject container; each AsSingle binding
 * yields one shared instance per container, created on first resolve unless marked NonLazy. The
 * idle game's own installer supplies what these services depend on.
 */
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Statistics;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Quests.Warehouses;
using Zaltanix.Frameworks.Statistics;
using Zenject;
using zaltanix.inapp;

namespace zaltanix.idlecats
{
    /// <summary>
    /// The studio framework's services that the idle game's project uses beside its own
    /// (DIGameProjectInstaller): the store and the purchases, the quests and their warehouses, the
    /// statistics over the player's warehouse, analytics and the asset provider.
    /// </summary>
    public class DIIdleFrameworkInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // NonLazy builds the native store as soon as the container is built, not when first
            // asked for; the other services wait until something resolves them.
            Container.BindAllInterfacesAndSelf<NativeInAppSystem>().To<NativeInAppSystem>().AsSingle().NonLazy();
            Container.BindAllInterfacesAndSelf<InAppSystem>().To<InAppSystem>().AsSingle();
            Container.BindAllInterfacesAndSelf<InGameSystem>().To<InGameSystem>().AsSingle();

            // The factories let the quest systems create a Quest or QuestGroup from static and
            // dynamic models, with its remaining dependencies injected.
            Container.BindFactory<QuestStaticModel, QuestDynamicModel, Quest, Quest.Factory>();
            Container.BindFactory<QuestGroupStaticModel, QuestGroupDynamicModel, QuestGroup, QuestGroup.Factory>();
            // FromResolve hands out the single QuestsWarehouse bound below, so code that asks for
            // the interface and code that asks for the class share one instance.
            Container.Bind<IWarehouse<Quest>>().To<QuestsWarehouse>().FromResolve();
            Container.Bind<QuestsWarehouse>().AsSingle();
            Container.Bind<IWarehouse<QuestGroup>>().To<QuestsGroupsWarehouse>().FromResolve();
            Container.Bind<QuestsGroupsWarehouse>().AsSingle();
            Container.Bind<QuestsSystem>().AsSingle();

            Container.BindFactory<StatisticsDynamicModel, Statistic, Statistic.Factory>();
            // Bound only under its interface, so callers must ask for IStatisticsProvider.
            Container.Bind<IStatisticsProvider>().To<StatisticsSystem>().AsSingle();

            Container.BindAllInterfacesAndSelf<GameAnalyticsProvider>().To<GameAnalyticsProvider>().AsSingle();
            Container.Bind<IAssetProvider>().To<BundlesAssetProvider>().AsSingle();
        }
    }
}
