namespace Zaltanix.Core.Game.Base.Model.Sales
{
    /// <summary>A sale offered to the player, over its data.</summary>
    public interface ISale
    {
        string Id { get; }

        SaleDynamicModel Data { get; }

        void AssociateWith(SaleDynamicModel data);
    }
}
