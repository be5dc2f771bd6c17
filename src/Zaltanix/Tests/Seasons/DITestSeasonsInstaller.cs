/*
 * Zenject bindings for the seasons test scene: a message bus, the local player's dynamic model
 * under the "localplayer" id, the custom static model, the register call factory, the season and
 * season-reward factories, their warehouses and the season system. BindAllInterfacesAndSelf lets a
 * consumer inject either the concrete class or any interface it implements, as the test does with
 * CustomGameStaticModel and IWarehouse<ISeason>.
 */
using Zaltanix.Game.Scripts.Warehouses;
using zaltanix.coreserver.calls.user;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.System;
using Zaltanix.Messaging;
using Zaltanix.Game;
using Zenject;

namespace Zaltanix.Tests.Seasons
{
    public class DITestSeasonsInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IMessageBus>().To<MessageBus>().AsSingle();
            
            Container.BindAllInterfacesAndSelf<GameDynamicModel>().WithId("localplayer").To<GameDynamicModel>().AsSingle();
            Container.BindAllInterfacesAndSelf<CustomGameStaticModel>().To<CustomGameStaticModel>().AsSingle();
            // Bound in the scene, so that the register call fills this scene's models.
            Container.BindFactory<CallUserRegister, CallUserRegister.Factory>();

            // The factory is not bound as single, so each Create builds a new Season and every
            // warehouse entry is its own instance.
            Container.BindFactory<ISeason, SeasonFactory>().To<Season>();
            Container.BindFactory<ISeasonReward, SeasonRewardFactory>().To<SeasonReward>();
            
            Container.BindAllInterfacesAndSelf<SeasonRewardsWarehouse>().To<SeasonRewardsWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<SeasonsWarehouse>().To<SeasonsWarehouse>().AsSingle();
            
            Container.BindAllInterfacesAndSelf<SeasonSystem>().To<SeasonSystem>().AsSingle();
        }
    }
}
