using System;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;

namespace zaltanix.inapp
{
    /// <summary>The sales offered to the player: their warehouse, and buying them.</summary>
    public interface ISalesSystem
    {
        /// <summary>Buys the sale; failure runs when it is not offered, its store purchase is not paid, or the server refuses it.</summary>
        void Purchase(string id, Action<CallPurchaseSale> success, Action failure);

        /// <summary>Rebuilds the sales warehouse from the player's sales.</summary>
        void RefreshWarehouses();
    }
}
