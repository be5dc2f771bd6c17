/*
 * Integration test that registers a new user, rebuilds the sales warehouse from the sales in the
 * local player's dynamic model, and buys TEST_SALE_1 through the sales system, passing in the
 * purchase success callback. The Timeout attribute applies a limit of 20, and CleanData clears the
 * local player's dynamic model afterwards.
 */
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using zaltanix.inapp;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;
using Zaltanix.Game;
using static IntegrationTest;
using Zenject;

namespace Zaltanix.Test.TestSales
{
    [DynamicTest("TestSales")]
    [Timeout(20)]
    public class TestPurchaseSale : Tests.Test
    {
        [Inject]
        private CallUserRegister.Factory _registerCallFactory;
        [Inject]
        private CallPurchaseSale.Factory _purchaseCallFactory;
        [Inject]
        private SaleFactory _saleFactory;
        [Inject(Id = "localplayer")]
        private CustomGameDynamicModel _gameDynamicModel;

        [Inject]
        private IWarehouse<ISale> _salesWarehouse;

        [Inject]
        private ISalesSystem _salesSystem;

        private const string SaleId = "TEST_SALE_1";

        protected override void DoTest()
        {
            Register
            (
                onSuccess: () =>
                {
                    // Rebuilding here, after registration, builds the warehouse from the sales the
                    // model holds at that point, before the purchase looks the sale up by id.
                    RefreshWarehouses();
                    _salesSystem.Purchase(SaleId, OnSuccessPurchase, () => Fail());
                },
                onFailure: () =>
                {
                    Fail("Error from server when registering user.");
                }
            );
        }

        protected override void CleanData()
        {
            _gameDynamicModel.Clear();
        }

        private void Register(System.Action onSuccess, System.Action onFailure)
        {
            CallUserRegister register = _registerCallFactory.Create();
            register.Call
            (
                success: (CallBase reply) => { onSuccess(); },
                failure: (CallBase reply) => { onFailure(); }
            );
        }

        /// <summary>
        /// Clears first so that repeated refreshes never register an id twice, skips sale ids with
        /// no data, and resolves references only after every sale is registered.
        /// </summary>
        private void RefreshWarehouses()
        {
            _salesWarehouse.Clear();

            foreach(string saleId in _gameDynamicModel.Sales)
            {
                SaleDynamicModel saleData = _gameDynamicModel.GetSale(saleId);
                if(saleData == null)
                {
                    continue;
                }

                ISale sale = _saleFactory.Create();
                sale.AssociateWith(saleData);
                _salesWarehouse.Register(saleId, sale);
            }

            _salesWarehouse.ResolveAllReferences();
        }

        /// <summary>
        /// The reply is not inspected; reaching this callback is enough to pass.
        /// </summary>
        private void OnSuccessPurchase(CallPurchaseSale reply)
        {
            Pass();
        }
    }
}
