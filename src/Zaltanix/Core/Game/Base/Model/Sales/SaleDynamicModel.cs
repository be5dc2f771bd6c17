namespace Zaltanix.Core.Game.Base.Model.Sales
{
    /// <summary>A sale offered to the player: it sells an in-app (paid in the store) or an in-game purchase (paid in resources).</summary>
    public class SaleDynamicModel
    {
        public string id;
        public string in_app;
        public string in_game;
    }
}
