/*
 * Builds sale objects from the local player's dynamic model into a warehouse and buys them by id.
 * RefreshWarehouses has to run before Purchase can find a sale. Purchase looks the sale up and
 * checks whether its data names an in-app, and both paths end in Send, which posts
 * CallPurchaseSale with the sale's id. success is reached only through Send's server reply, while
 * failure comes from a missing sale, an unpaid store purchase or a failed call.
 */
using System;
using UnityEngine;
using Zenject;
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;

namespace zaltanix.inapp
{
    /// <summary>
    /// The sales offered to the player. A sale is bought as its data says: a sale of an in-app is
    /// paid in the store first, and the server then delivers it; a sale of an in-game purchase is
    /// paid in resources by the server.
    /// </summary>
    public class SalesSystem : ISalesSystem
    {
        [Inject(Id = "localplayer")] private IGameDynamicModel _gameDynamicModel;
        [Inject] private IGameStaticModel _gameStaticModel;
        [Inject] private IWarehouse<ISale> _salesWarehouse;
        [Inject] private SaleFactory _saleFactory;
        [Inject] private CallPurchaseSale.Factory _callFactory;
        [Inject] private INativeInAppSystem _nativeInAppSystem;

        public void RefreshWarehouses()
        {
            // Clearing first makes a refresh replace the offered sales instead of merging, so a
            // sale gone from the dynamic model is no longer offered.
            _salesWarehouse.Clear();
            foreach (string saleId in _gameDynamicModel.Sales)
            {
                SaleDynamicModel saleData = _gameDynamicModel.GetSale(saleId);
                // An id listed in Sales but with no data is skipped and never registered.
                if (saleData == null)
                {
                    continue;
                }
                ISale sale = _saleFactory.Create();
                sale.AssociateWith(saleData);
                _salesWarehouse.Register(saleId, sale);
            }
            // Runs once after the loop, when every sale of this refresh is already in the
            // warehouse.
            _salesWarehouse.ResolveAllReferences();
        }

        public void Purchase(string id, Action<CallPurchaseSale> success, Action failure)
        {
            ISale sale = _salesWarehouse.Find(id);
            if (sale == null)
            {
                Debug.LogWarning("[Sales] no sale " + id + " is offered");
                failure?.Invoke();
                return;
            }
            // A sale with no in_app, null or empty, is an in-game sale and goes straight to the
            // server.
            if (string.IsNullOrEmpty(sale.Data.in_app))
            {
                Send(id, success, failure);
                return;
            }
            // inApp is null for an unknown id; the null sku then makes NativeInAppSystem report
            // ERROR, which ends in failure below.
            InAppStaticModel inApp = _gameStaticModel.GetInApp(sale.Data.in_app);
            _nativeInAppSystem.Purchase(inApp?.sku, result =>
            {
                // CANCEL and ERROR both end in failure; only a paid store purchase goes on to the
                // server.
                if (result == PURCHASE_RESULT.SUCCESS)
                {
                    Send(id, success, failure);
                }
                else
                {
                    failure?.Invoke();
                }
            });
        }

        private void Send(string id, Action<CallPurchaseSale> success, Action failure)
        {
            CallPurchaseSale call = _callFactory.Create();
            call.sale = id;
            // success is handed the call itself, not the reply, so the caller reads the outcome
            // from the call object.
            call.Call(reply => success?.Invoke(call), reply => failure?.Invoke());
        }
    }
}
