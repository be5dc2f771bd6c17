using System;
using UnityEngine;
using Zenject;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inapp;

namespace zaltanix.inapp
{
    /// <summary>
    /// Buys an in-game purchase with CallInGame: the server takes its price from the user's
    /// resources. The callback is given the call: result 1 when bought, 2 when the server refused
    /// it or could not be reached (errorCode tells which).
    /// </summary>
    public class InGameSystem : IInGameSystem
    {
        private const int Bought = 1;
        private const int Failed = 2;

        [Inject] private CallFactory _callFactory;

        public PURCHASE_RESULT LastPurchaseResult { get; private set; }

        public void Purchase(InGameStaticModel inGame, string origin, Action<CallInGame> callback)
        {
            Debug.Log("[InGame] buying " + inGame.id + " from " + origin);
            LastPurchaseResult = PURCHASE_RESULT.IN_PROCESS;
            CallInGame call = _callFactory.Create<CallInGame>();
            call.inGame = inGame.id;
            call.Call(
                reply => Finish(call, PURCHASE_RESULT.SUCCESS, Bought, callback),
                reply => Finish(call, PURCHASE_RESULT.ERROR, Failed, callback));
        }

        void IInGameSystem.Purchase(InGameStaticModel inGame, string origin, Action<PURCHASE_RESULT> callback)
        {
            Purchase(inGame, origin, call => callback?.Invoke(LastPurchaseResult));
        }

        private void Finish(CallInGame call, PURCHASE_RESULT purchaseResult, int result, Action<CallInGame> callback)
        {
            LastPurchaseResult = purchaseResult;
            call.result = result;
            callback?.Invoke(call);
        }
    }
}
