using System;
using zaltanix.corebase;

namespace zaltanix.inapp
{
    /// <summary>Buys an in-app: the store is paid, then the server delivers what it gives.</summary>
    public interface IInAppSystem
    {
        PURCHASE_RESULT LastPurchaseResult { get; }

        /// <summary>Buys the in-app; origin names the place in the game it is bought from.</summary>
        void Purchase(InAppStaticModel inApp, string origin, Action<PURCHASE_RESULT> callback);
    }
}
