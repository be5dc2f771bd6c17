/*
 * Installs sales into Zenject: one shared SalesSystem and one shared warehouse each for sales and
 * incremental sales, each reachable through its class and all its interfaces. It also adds
 * factories that build a new Sale or IncrementalSale, typed as ISale or IIncrementalSale, on every
 * Create call.
 */
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.inapp;
using Zaltanix.Assets.Game.Scripts.Warehouses;
using UnityEngine;
using Zenject;

namespace Zaltanix.Game.Installers
{
    public class DISalesInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<SalesSystem>().To<SalesSystem>().AsSingle();

            Container.BindAllInterfacesAndSelf<SalesWarehouse>().To<SalesWarehouse>().AsSingle();
            Container.BindFactory<ISale, SaleFactory>().To<Sale>();

            Container.BindAllInterfacesAndSelf<IncrementalSalesWarehouse>().To<IncrementalSalesWarehouse>().AsSingle();
            Container.BindFactory<IIncrementalSale, IncrementalSaleFactory>().To<IncrementalSale>();
        }
    }
}
