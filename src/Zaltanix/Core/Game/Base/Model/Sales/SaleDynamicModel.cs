namespace Zaltanix.Core.Game.Base.Model.Sales
{
    /// <summary>A sale offered to the player.</summary>
    public class SaleDynamicModel
    {
        public string id;
    }
}
