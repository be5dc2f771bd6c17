using Zenject;

namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    /// <summary>Makes the incremental sales; the installer names the type it makes.</summary>
    public class IncrementalSaleFactory : PlaceholderFactory<IIncrementalSale>
    {
    }
}
