using Zenject;
using zaltanix.inapp;

namespace zaltanix.coreserver.calls.inapp
{
    /// <summary>
    /// Claims what an in-app purchase gives. It sends the receipt of the store's paid purchase of
    /// the in-app that is not delivered yet (unless one is set); the server delivers only a paid
    /// purchase, once, and answers with its transaction id.
    /// </summary>
    public class CallInApp : CallBase
    {
        [Inject(Optional = true)] private INativeInAppSystem _store;

        public string inApp;
        public string receipt;
        public string tid;

        protected override object Request()
        {
            if (string.IsNullOrEmpty(receipt) && _store != null)
            {
                receipt = _store.PendingReceipt(gameData.GetInApp(inApp)?.sku);
            }
            return this;
        }
    }
}
