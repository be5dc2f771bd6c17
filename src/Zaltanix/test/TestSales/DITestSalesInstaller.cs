/*
 * Zenject bindings for the sales test scene: a message bus, the custom local player model under
 * "localplayer", the static model, the sales system and warehouse, the register and purchase call
 * factories, and a sale factory that builds CustomSale. NonLazy creates CallFactory when the
 * container is built rather than at its first injection.
 */
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using zaltanix.inapp;
using Zaltanix.Assets.Game.Scripts.Warehouses;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;
using Zaltanix.Messaging;
using Zaltanix.Game;
using Zenject;

namespace Zaltanix.Test.TestSales
{
    public class DiTestSalesInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IMessageBus>().To<MessageBus>().AsSingle();
            Container.BindAllInterfacesAndSelf<CustomGameDynamicModel>().WithId("localplayer").To<CustomGameDynamicModel>().AsSingle();
            Container.BindAllInterfacesAndSelf<GameStaticModel>().To<GameStaticModel>().AsSingle();

            Container.BindAllInterfacesAndSelf<SalesSystem>().To<SalesSystem>().AsSingle();
            Container.BindAllInterfacesAndSelf<SalesWarehouse>().To<SalesWarehouse>().AsSingle();

            Container.Bind<CallFactory>().AsSingle().NonLazy();
            Container.BindFactory<CallPurchaseSale, CallPurchaseSale.Factory>();
            Container.BindFactory<CallUserRegister, CallUserRegister.Factory>();

            // Each Create returns a new CustomSale, so sales in the warehouse read newField from
            // the custom dynamic model.
            Container.BindFactory<ISale, SaleFactory>().To<CustomSale>();
        }
    }
}
