/*
 * Sale dynamic model with one extra string field, which CustomSale copies.
 */
using Zaltanix.Core.Game.Base.Model.Sales;

namespace Zaltanix.Test.TestSales
{
    public class CustomSaleDynamicModel : SaleDynamicModel
    {
        public string newField;
    }
}
