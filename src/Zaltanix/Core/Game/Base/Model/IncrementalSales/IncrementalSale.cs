namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    /// <summary>An incremental sale offered to the player; a game's own type reads its own data fields in AssociateWith.</summary>
    public class IncrementalSale : IIncrementalSale
    {
        private IncrementalSaleDynamicModel _data;

        public string Id => _data?.id;

        public IncrementalSaleDynamicModel Data => _data;

        public virtual void AssociateWith(IncrementalSaleDynamicModel data)
        {
            _data = data;
        }
    }
}
