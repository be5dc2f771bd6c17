using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Sales
{
    /// <summary>Makes the sales; the installer names the sale type it makes.</summary>
    public class SaleFactory : PlaceholderFactory<ISale>
    {
    }
}
