/*
 * Sale that copies newField from its data after the base association; the data must be a
 * CustomSaleDynamicModel, or the cast yields null and reading newField throws.
 */
using Zaltanix.Core.Game.Base.Model.Sales;

namespace Zaltanix.Test.TestSales
{
    public class CustomSale : Sale
    {
        public string newField;

        public override void AssociateWith(SaleDynamicModel data)
        {
            base.AssociateWith(data);
            CustomSaleDynamicModel customData = data as CustomSaleDynamicModel;

            newField = customData.newField;
        }
    }
}
