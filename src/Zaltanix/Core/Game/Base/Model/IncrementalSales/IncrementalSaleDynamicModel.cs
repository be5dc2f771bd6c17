namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    /// <summary>An incremental sale offered to the player.</summary>
    public class IncrementalSaleDynamicModel
    {
        public string id;
    }
}
