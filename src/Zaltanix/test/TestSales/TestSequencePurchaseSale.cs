/*
 * Integration test that registers a new user and then buys three sales in a chain: TEST_SALE_1,
 * TEST_SALE_2 and TEST_SALE_1 again, each purchase started from the previous one's success
 * callback. The warehouse is rebuilt from the local player's dynamic model before every purchase.
 * Any failure stops the chain with a message naming the sale id, and passing requires all three
 * purchases to succeed within the timeout.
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
    public class TestSequencePurchaseSale : Tests.Test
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

        /// <summary>
        /// Order matters: the third entry repeats the first, so the test expects that sale to be
        /// bought a second time after another purchase.
        /// </summary>
        private readonly string[] _saleIds = new string[] { "TEST_SALE_1", "TEST_SALE_2", "TEST_SALE_1" };

        protected override void DoTest()
        {
            Register
            (
                onSuccess: () =>
                {
                    RefreshWarehouses();
                    _salesSystem.Purchase(_saleIds[0], OnSuccessPurchaseSale1, () => Fail("Failed to purchase sale " + _saleIds[0]));
                },
                onFailure: () => Fail("Failed to register new user")
            );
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
        /// Rebuilds so that the next purchase is resolved against the sales as the model holds them
        /// after the first purchase.
        /// </summary>
        private void OnSuccessPurchaseSale1(CallPurchaseSale reply)
        {
            RefreshWarehouses();
        	
        	_salesSystem.Purchase(_saleIds[1], OnSuccessPurchaseSale2, () => Fail("Failed to purchase sale " + _saleIds[1]));
        }

        /// <summary>
        /// Same rebuild before the third purchase, which buys the first sale again.
        /// </summary>
        private void OnSuccessPurchaseSale2(CallPurchaseSale reply)
        {
            RefreshWarehouses();
        	
        	_salesSystem.Purchase(_saleIds[2], OnSuccessPurchaseSale3, () => Fail("Failed to purchase sale " + _saleIds[2]));
        }

        /// <summary>
        /// Reached only after all three purchases have succeeded in order.
        /// </summary>
        private void OnSuccessPurchaseSale3(CallPurchaseSale reply)
        {
            Pass();
        }
    }
}
