// Stand-in for the platform's billing service (the app store's in-app purchases, as a store plugin
// reaches them): it holds no store listing, so it lists no products, and it answers every purchase
// cancelled, unpaid, unless a test's own call has set it to pay. A paid purchase is kept in the store's
// records (StoreRecords) and stays pending until the game's server consumes it. Each purchase asked is
// printed as "[device] billing ..." and kept in UnityEngine.StandIn.Device.Requests.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace Billing
{
    /// <summary>A product as the store lists it, with its price in the player's currency.</summary>
    public sealed class BillingProduct
    {
        public string sku;
        public string price;
        public float priceValue;
        public string currencySymbol;
    }

    /// <summary>The store's answer to a purchase: paid, with the receipt that proves it, or not.</summary>
    public sealed class BillingPurchase
    {
        public string sku;
        public bool paid;
        public string receipt;
        public string orderId;
    }

    public static class BillingService
    {
        /// <summary>Whether the store's account pays for what is bought: false unless a test sets it.</summary>
        public static bool Pays { get; private set; }

        /// <summary>For tests only: makes the store's account pay for every purchase from now on, or stop.</summary>
        public static void SetPays(bool pays) => Pays = pays;

        /// <summary>Answers, the next frame, the products of the skus that the store lists: none.</summary>
        public static void QueryProducts(IEnumerable<string> skus, Action<List<BillingProduct>> answer)
        {
            Device.Record("billing products " + string.Join(",", skus) + ": none listed");
            Engine.Await(Task.CompletedTask, () => answer(new List<BillingProduct>()));
        }

        /// <summary>Answers, the next frame, a purchase of the sku: cancelled, or paid when the account pays.</summary>
        public static void Purchase(string sku, Action<BillingPurchase> answer)
        {
            BillingPurchase purchase = new BillingPurchase { sku = sku };
            if (Pays && !string.IsNullOrEmpty(sku))
            {
                StoreRecord record = StoreRecords.Add(sku);
                purchase.paid = true;
                purchase.receipt = record.receipt;
                purchase.orderId = record.orderId;
            }
            Device.Record("billing purchase " + sku + ": " + (purchase.paid ? "paid" : "cancelled"));
            Engine.Await(Task.CompletedTask, () => answer(purchase));
        }

        /// <summary>The oldest paid purchase of the sku that is not delivered yet, or null.</summary>
        public static BillingPurchase Pending(string sku)
        {
            if (string.IsNullOrEmpty(sku)) return null;
            List<StoreRecord> pending = StoreRecords.Unconsumed(sku);
            if (pending.Count == 0) return null;
            return new BillingPurchase { sku = sku, paid = true, receipt = pending[0].receipt, orderId = pending[0].orderId };
        }
    }
}
