using System;
using zaltanix.corebase;

namespace zaltanix.inapp
{
    /// <summary>Buys an in-game purchase, paid in the user's resources.</summary>
    public interface IInGameSystem
    {
        PURCHASE_RESULT LastPurchaseResult { get; }

        /// <summary>Buys the in-game purchase; origin names the place in the game it is bought from.</summary>
        void Purchase(InGameStaticModel inGame, string origin, Action<PURCHASE_RESULT> callback);
    }
}
