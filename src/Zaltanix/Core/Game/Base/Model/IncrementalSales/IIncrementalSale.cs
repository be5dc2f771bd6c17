namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    /// <summary>An incremental sale offered to the player, over its data.</summary>
    public interface IIncrementalSale
    {
        string Id { get; }

        IncrementalSaleDynamicModel Data { get; }

        void AssociateWith(IncrementalSaleDynamicModel data);
    }
}
