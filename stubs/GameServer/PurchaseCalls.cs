// Stand-in for the game server's purchase calls (not the real one): an in-app is delivered only for
// a purchase that the app store's records show paid for its sku and not delivered before; in-game
// purchases are paid in the user's resources; sales are bought as the user's sale data says; gacha
// spins draw from the spin's prizes; inbox messages give their loot and are removed.
using System;
using System.Collections.Generic;
using Billing;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    sealed partial class Call
    {
        static readonly Random Draws = new Random();

        Action PurchaseHandler()
        {
            switch (_name)
            {
                case "CallInApp":
                case "CallClaimInapp": return () => DeliverInApp(Text("inApp"));
                case "CallInGame": return () => BuyInGame(Text("inGame"));
                case "CallPurchaseSale": return PurchaseSale;
                case "CallSpinLaunch": return SpinLaunch;
                case "CallInBoxClaim": return InBoxClaim;
                default: return null;
            }
        }

        /// <summary>Delivers the in-app for the purchase that the call's receipt proves, and answers its transaction id.</summary>
        void DeliverInApp(string id)
        {
            JObject inApp = _server.data.Section("inApps")?[id ?? ""] as JObject;
            if (inApp == null)
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            StoreRecord purchase = StoreRecords.Find(Text("receipt"));
            if (purchase == null || purchase.sku != inApp.Value<string>("sku") || !StoreRecords.Consume(purchase.receipt))
            {
                Fail(Errors.NotPaid);
                return;
            }
            for (int i = 1; inApp["resource" + i] != null; i++)
            {
                GiveAny(inApp.Value<string>("resource" + i), inApp.Value<int>("amount" + i));
            }
            _user.grantedTids.Add(purchase.orderId);
            _reply["tid"] = purchase.orderId;
            UserChanged("resources");
        }

        void BuyInGame(string id)
        {
            JObject inGame = _server.data.Section("inGames")?[id ?? ""] as JObject;
            if (inGame == null)
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            if (!Pay(inGame.Value<string>("cost_resource"), inGame.Value<int>("cost_amount"))) return;
            GiveAny(inGame.Value<string>("resource"), inGame.Value<int>("amount"));
            UserChanged("resources");
        }

        /// <summary>Buys one of the user's sales: its in-app or its in-game purchase. The sale stays offered until it ends.</summary>
        void PurchaseSale()
        {
            JObject sale = (_user.data["sales"]?[Text("sale") ?? ""] ?? _server.data.Section("saleInfos")?[Text("sale") ?? ""]) as JObject;
            if (sale == null)
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            int end = sale.Value<int?>("end_time") ?? 0;
            if (end > 0 && end <= _server.Now)
            {
                Fail(Errors.NotAvailable);
                return;
            }
            if (!string.IsNullOrEmpty(sale.Value<string>("in_app"))) DeliverInApp(sale.Value<string>("in_app"));
            else if (!string.IsNullOrEmpty(sale.Value<string>("in_game"))) BuyInGame(sale.Value<string>("in_game"));
            else Fail(Errors.InvalidParameters);
        }

        /// <summary>Draws each of the spin's prizes with its chance (a prize with none is certain), gives the ones drawn and answers them.</summary>
        void SpinLaunch()
        {
            JObject spin = _server.data.Section("gachaSpins")?[Text("spin") ?? ""] as JObject;
            if (spin == null)
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            JArray prizes = (JArray)spin["prizes"], amounts = (JArray)spin["amounts"], chances = spin["chances"] as JArray;
            JArray drawn = new JArray();
            for (int i = 0; i < prizes.Count; i++)
            {
                double chance = chances != null && i < chances.Count ? chances[i].Value<double>() : 1;
                if (Draws.NextDouble() < chance) drawn.Add(new JObject { ["json"] = prizes[i], ["value"] = amounts[i] });
            }
            if (GivePrizes(drawn)) _reply["prizes"] = drawn;
        }

        /// <summary>Gives a message's loot and removes it from the user's inbox; an expired message gives nothing.</summary>
        void InBoxClaim()
        {
            string id = Text("message") ?? "";
            JObject message = _user.data["inbox"]?[id] as JObject;
            if (message == null)
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            int expiration = message.Value<int?>("expiration") ?? 0;
            if (expiration > 0 && expiration <= _server.Now)
            {
                Fail(Errors.NotAvailable);
                return;
            }
            if (!GivePrizes(message["body"]?["loot"] as JArray ?? new JArray())) return;
            ((JObject)_user.data["inbox"]).Remove(id);
            DataChanged("inbox", id);
        }

        /// <summary>Gives each prize ({json, value}: a resource, or an item for the player's items) and sets its Type; fails, giving none, if one is neither.</summary>
        bool GivePrizes(JArray prizes)
        {
            List<string> types = new List<string>();
            foreach (JToken prize in prizes)
            {
                string id = prize.Value<string>("json") ?? "";
                string type = _server.data.Section("resources")?[id] != null ? "RESOURCES" : _server.data.Section("items")?[id] != null ? "ITEMS" : null;
                if (type == null) return Fail(Errors.ServerError);
                types.Add(type);
            }
            for (int i = 0; i < prizes.Count; i++)
            {
                string id = prizes[i].Value<string>("json");
                int amount = prizes[i].Value<int>("value");
                prizes[i]["Type"] = types[i];
                if (types[i] == "RESOURCES")
                {
                    Give(id, amount);
                    UserChanged("resources");
                    continue;
                }
                string itemId = "item_" + Guid.NewGuid().ToString("N").Substring(0, 8);
                if (!(_user.data["items"] is JObject items)) _user.data["items"] = items = new JObject();
                items[itemId] = new JObject { ["id"] = itemId, ["templateId"] = id, ["level"] = 0, ["quantity"] = amount };
                DataChanged("items", itemId);
            }
            return true;
        }
    }
}
