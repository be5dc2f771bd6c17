// Stand-in for the app store's records of the purchases made in it (kept by the store, and what its
// verification service tells a game's server): one file a paid purchase, in the folder that
// STANDIN_STORE_PATH names (else "standin-store" in the temporary folder), so that the billing
// stand-in in the player and the game server stand-in in its own process read the same records.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Billing
{
    /// <summary>A paid purchase: the sku bought, the receipt the app holds as proof, the order's transaction id, and whether a server has consumed it.</summary>
    sealed class StoreRecord
    {
        public string sku { get; set; }
        public string receipt { get; set; }
        public string orderId { get; set; }
        public bool consumed { get; set; }
    }

    static class StoreRecords
    {
        static string Folder
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("STANDIN_STORE_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "standin-store");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Records a paid purchase of the sku, not yet consumed.</summary>
        public static StoreRecord Add(string sku)
        {
            StoreRecord record = new StoreRecord
            {
                sku = sku,
                receipt = Guid.NewGuid().ToString("N"),
                orderId = "ORDER." + Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(),
            };
            Write(record);
            return record;
        }

        /// <summary>The purchase that a receipt proves, or null for a receipt that the store never gave.</summary>
        public static StoreRecord Find(string receipt)
        {
            if (string.IsNullOrEmpty(receipt) || !receipt.All(Uri.IsHexDigit)) return null;
            string path = Path.Combine(Folder, receipt + ".json");
            return File.Exists(path) ? JsonSerializer.Deserialize<StoreRecord>(File.ReadAllText(path)) : null;
        }

        /// <summary>The paid purchases of the sku that no server has consumed yet, oldest first.</summary>
        public static List<StoreRecord> Unconsumed(string sku) =>
            new DirectoryInfo(Folder).GetFiles("*.json").OrderBy(f => f.CreationTimeUtc)
                .Select(f => JsonSerializer.Deserialize<StoreRecord>(File.ReadAllText(f.FullName)))
                .Where(r => r.sku == sku && !r.consumed).ToList();

        /// <summary>Marks the purchase as delivered; false if the receipt proves no purchase or one already consumed.</summary>
        public static bool Consume(string receipt)
        {
            StoreRecord record = Find(receipt);
            if (record == null || record.consumed) return false;
            record.consumed = true;
            Write(record);
            return true;
        }

        static void Write(StoreRecord record) =>
            File.WriteAllText(Path.Combine(Folder, record.receipt + ".json"), JsonSerializer.Serialize(record));
    }
}
