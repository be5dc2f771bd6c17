using Zenject;
using zaltanix.coreserver.calls;
using zaltanix.inapp;

namespace Zaltanix.Core.Game.Server.Calls.InApp.Sales
{
    /// <summary>
    /// Buys one of the player's sales, as its data says: a sale of an in-app sends the receipt of
    /// the store's paid purchase of that in-app that is not delivered yet (unless one is set), a sale
    /// of an in-game purchase is paid in resources.
    /// </summary>
    public class CallPurchaseSale : CallBase
    {
        [Inject(Optional = true)] private INativeInAppSystem _store;

        public string sale;
        public string receipt;
        public string tid;

        public class Factory : PlaceholderFactory<CallPurchaseSale>
        {
        }

        protected override object Request()
        {
            string inApp = dynamicData.GetSale(sale)?.in_app;
            if (string.IsNullOrEmpty(receipt) && !string.IsNullOrEmpty(inApp) && _store != null)
            {
                receipt = _store.PendingReceipt(gameData.GetInApp(inApp)?.sku);
            }
            return this;
        }
    }
}
