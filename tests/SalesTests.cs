/*
 * Tests sales in the TestSales scene, whose installer binds a custom dynamic model and the
 * CustomSale type. Before each test, the constructor registers a player and refreshes the sales
 * warehouses. Buy waits for either the success or the failure callback of ISalesSystem.Purchase.
 * Dispose turns BillingService paying off again, because that flag is static.
 */
using System;
using Billing;
using Xunit;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;
using zaltanix.corebase;
using zaltanix.inapp;
using Zaltanix.Test.TestSales;
using Zenject;

namespace Game.Tests
{
    /// <summary>The sales, in the TestSales scene as its installer binds them.</summary>
    public class SalesTests : SceneTest, IDisposable
    {
        public SalesTests() : base("TestSales")
        {
            Register();
            // Refreshed after registration so that the warehouses are built from the registered
            // player's sales.
            container.Resolve<ISalesSystem>().RefreshWarehouses();
        }

        void IDisposable.Dispose()
        {
            BillingService.SetPays(false);
            Dispose();
        }

        /// <summary>
        /// Returns true if the success callback ran and false if the failure callback ran, pumping
        /// the engine until one of them does.
        /// </summary>
        private bool Buy(string sale)
        {
            bool? bought = null;
            container.Resolve<ISalesSystem>().Purchase(sale, call => bought = true, () => bought = false);
            RunUntil(() => bought != null);
            return bought.Value;
        }

        [Fact]
        public void WarehouseHoldsTheScenesSaleTypeMadeFromTheScenesOwnModel()
        {
            // The custom model is bound under the same "localplayer" id as the interface, so both
            // resolve to one instance.
            CustomGameDynamicModel model = container.Resolve<CustomGameDynamicModel>("localplayer");
            Assert.Same(model, container.Resolve<IGameDynamicModel>("localplayer"));

            // The warehouse holds CustomSale objects whose Data is the model's own sale record.
            CustomSale sale = Assert.IsType<CustomSale>(container.Resolve<IWarehouse<ISale>>().Find("TEST_SALE_1"));

            Assert.Same(model.GetSale("TEST_SALE_1"), sale.Data);
            Assert.Equal("gold pack", sale.newField);
        }

        [Fact]
        public void SaleOfAnInGamePurchaseIsPaidInResourcesAndStaysOffered()
        {
            // Both buys of TEST_SALE_1 succeed, so the totals below add up the two purchases, and
            // the second success shows the sale is still offered.
            int gems = Amount("gems"), gold = Amount("gold");

            Assert.True(Buy("TEST_SALE_1"));
            Assert.True(Buy("TEST_SALE_1"));

            Assert.Equal(gems - 10, Amount("gems"));
            Assert.Equal(gold + 40000, Amount("gold"));
        }

        [Fact]
        public void SaleOfAnInAppIsDeliveredOnlyWhenTheStoreIsPaid()
        {
            int gems = Amount("gems");

            // With paying off, the store does not pay, so the first buy fails and grants nothing.
            Assert.False(Buy("TEST_SALE_INAPP"));
            Assert.Equal(gems, Amount("gems"));

            BillingService.SetPays(true);
            Assert.True(Buy("TEST_SALE_INAPP"));
            Assert.Equal(gems + 10, Amount("gems"));
        }

        [Fact]
        public void SaleNotOfferedFailsWithoutACall()
        {
            bool failed = false;

            // An unknown sale fails before Purchase returns, so no RunUntil is needed.
            container.Resolve<ISalesSystem>().Purchase("NO_SUCH_SALE", call => { }, () => failed = true);

            Assert.True(failed);
        }

        [Fact]
        public void FailedSaleCallReachesThePurchasesFailurePath()
        {
            int gold = Amount("gold");
            // With the server unreachable, the call fails and no gold is added.
            ServerUnreachable();

            Assert.False(Buy("TEST_SALE_1"));
            Assert.Equal(gold, Amount("gold"));
        }
    
        [Fact]
        public void TemplateProjectMakesIncrementalSalesForItsIncrementalSalesWarehouse()
        {
            // Uses the project-wide container rather than the TestSales scene's.
            DiContainer project = ProjectContext.Instance.Container;
            IncrementalSaleDynamicModel data = new IncrementalSaleDynamicModel { id = "STEP_SALE" };

            IIncrementalSale sale = project.Resolve<IncrementalSaleFactory>().Create();
            sale.AssociateWith(data);
            project.Resolve<IWarehouse<IIncrementalSale>>().Register(sale.Id, sale);

            Assert.IsType<IncrementalSale>(sale);
            // The concrete IncrementalSalesWarehouse resolves to the same warehouse the sale was
            // registered into through the interface.
            Assert.Same(sale, project.Resolve<Zaltanix.Assets.Game.Scripts.Warehouses.IncrementalSalesWarehouse>().Find("STEP_SALE"));
        }
    }
}
