namespace Zaltanix.Core.Game.Base.Model.Sales
{
    /// <summary>A sale offered to the player; a game's own sale type reads its own data fields in AssociateWith.</summary>
    public class Sale : ISale
    {
        private SaleDynamicModel _data;

        public string Id => _data?.id;

        public SaleDynamicModel Data => _data;

        public virtual void AssociateWith(SaleDynamicModel data)
        {
            _data = data;
        }
    }
}
