using System;
using UnityEngine;
using Zenject;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inapp;

namespace zaltanix.inapp
{
    /// <summary>
    /// Buys an in-app: the store first, then CallInApp, which claims the paid purchase from the
    /// server. The callback is given the call: result 1 when delivered, -1 when the store purchase
    /// was cancelled (nothing is claimed), 2 when the store or the server failed.
    /// </summary>
    public class InAppSystem : IInAppSystem
    {
        private const int Delivered = 1;
        private const int Cancelled = -1;
        private const int Failed = 2;

        [Inject] private INativeInAppSystem _nativeInAppSystem;
        [Inject] private CallFactory _callFactory;

        public PURCHASE_RESULT LastPurchaseResult { get; private set; }

        public void Purchase(InAppStaticModel inApp, string origin, Action<CallInApp> callback)
        {
            Debug.Log("[InApp] buying " + inApp.id + " from " + origin);
            LastPurchaseResult = PURCHASE_RESULT.IN_PROCESS;
            CallInApp call = _callFactory.Create<CallInApp>();
            call.inApp = inApp.id;
            _nativeInAppSystem.Purchase(inApp.sku, storeResult =>
            {
                if (storeResult != PURCHASE_RESULT.SUCCESS)
                {
                    Finish(call, storeResult, storeResult == PURCHASE_RESULT.CANCEL ? Cancelled : Failed, callback);
                    return;
                }
                call.Call(
                    reply => Finish(call, PURCHASE_RESULT.SUCCESS, Delivered, callback),
                    reply => Finish(call, PURCHASE_RESULT.ERROR, Failed, callback));
            });
        }

        void IInAppSystem.Purchase(InAppStaticModel inApp, string origin, Action<PURCHASE_RESULT> callback)
        {
            Purchase(inApp, origin, call => callback?.Invoke(LastPurchaseResult));
        }

        private void Finish(CallInApp call, PURCHASE_RESULT purchaseResult, int result, Action<CallInApp> callback)
        {
            LastPurchaseResult = purchaseResult;
            call.result = result;
            callback?.Invoke(call);
        }
    }
}
