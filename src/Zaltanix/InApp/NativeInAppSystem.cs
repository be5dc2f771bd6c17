/*
 * Keeps a sku-keyed catalogue of the store's products and passes purchases to the store. Each
 * login runs LoadNativeInApps, which asks the billing service about every distinct sku of the
 * game's in-apps and rebuilds the catalogue when the reply arrives. Purchase reports its outcome
 * both to its callback and through lastPurchaseResult, and PendingReceipt reads the receipt of a
 * purchase still waiting at the store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Billing;
using UnityEngine;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zenject;
using zaltanix.corebase;

namespace zaltanix.inapp
{
    /// <summary>
    /// The store's side of in-app purchases, over the platform's billing service. Once the player
    /// has logged in (the in-apps are then known) it asks the store for their products. A purchase
    /// the store reports paid stays pending there until the server delivers it.
    /// </summary>
    public class NativeInAppSystem : INativeInAppSystem
    {
        [Inject] private IGameStaticModel _gameData;

        private readonly Dictionary<string, NativeInApp> _nativeInApps = new Dictionary<string, NativeInApp>();
        private readonly InAppSettings _settings = new InAppSettings();

        public bool areNativeInAppsLoaded { get; private set; }

        public Dictionary<string, NativeInApp> nativeInApps => _nativeInApps;

        public PURCHASE_RESULT lastPurchaseResult { get; private set; }

        public InAppSettings settings => _settings;

        /// <summary>
        /// Takes each in-app's sku, then drops null or empty ones and duplicates, so two in-apps
        /// that share one sku give a single entry.
        /// </summary>
        public IEnumerable<string> Skus => _gameData.InApps.Select(id => _gameData.GetInApp(id).sku).Where(sku => !string.IsNullOrEmpty(sku)).Distinct();

        [Inject]
        private void SubscribeToLogin(IMessageBusGlobalSubscriber messageBus)
        {
            // Each LoginOkEvent reloads, so a second login queries the store again and replaces
            // the catalogue.
            messageBus.Subscribe<LoginOkEvent>(busEvent => LoadNativeInApps());
        }

        public void LoadNativeInApps()
        {
            BillingService.QueryProducts(Skus.ToList(), products =>
            {
                // The catalogue is cleared inside the reply, not before the query, so the old one
                // stays readable until the new one arrives; a product the reply leaves out
                // disappears.
                _nativeInApps.Clear();
                foreach (BillingProduct product in products)
                {
                    // Assigning through the indexer means a sku listed twice keeps its last
                    // product instead of throwing.
                    _nativeInApps[product.sku] = new NativeInApp
                    {
                        sku = product.sku,
                        price = product.price,
                        priceValue = product.priceValue,
                        currencySymbol = product.currencySymbol,
                    };
                }
                // Set only here and never reset, so after the first load it stays true while later
                // reloads run.
                areNativeInAppsLoaded = true;
            });
        }

        public void Purchase(string sku, Action<PURCHASE_RESULT> callback)
        {
            // A null or empty sku fails at once, with no call to the store; SalesSystem passes a
            // null sku when it cannot find the in-app.
            if (string.IsNullOrEmpty(sku))
            {
                Debug.LogError("[InApp] no sku to buy");
                lastPurchaseResult = PURCHASE_RESULT.ERROR;
                callback?.Invoke(lastPurchaseResult);
                return;
            }
            lastPurchaseResult = PURCHASE_RESULT.IN_PROCESS;
            BillingService.Purchase(sku, purchase =>
            {
                // Any unpaid outcome becomes CANCEL, so ERROR comes only from the empty-sku check
                // above.
                lastPurchaseResult = purchase.paid ? PURCHASE_RESULT.SUCCESS : PURCHASE_RESULT.CANCEL;
                callback?.Invoke(lastPurchaseResult);
            });
        }

        public string PendingReceipt(string sku)
        {
            // Gives null when the store holds no pending purchase for the sku.
            return BillingService.Pending(sku)?.receipt;
        }
    }
}
