using System;
using System.Collections.Generic;

namespace zaltanix.inapp
{
    /// <summary>The store's side of in-app purchases: its products and prices, and paying for a sku.</summary>
    public interface INativeInAppSystem
    {
        bool areNativeInAppsLoaded { get; }

        Dictionary<string, NativeInApp> nativeInApps { get; }

        PURCHASE_RESULT lastPurchaseResult { get; }

        InAppSettings settings { get; }

        /// <summary>The skus of the game's in-apps.</summary>
        IEnumerable<string> Skus { get; }

        /// <summary>Buys the sku from the store; SUCCESS means paid, and the purchase waits for the server to deliver it.</summary>
        void Purchase(string sku, Action<PURCHASE_RESULT> callback);

        /// <summary>The receipt of a paid purchase of the sku that is not delivered yet, or null.</summary>
        string PendingReceipt(string sku);
    }
}
