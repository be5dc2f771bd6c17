namespace Zaltanix.Core.Game.Base.Model.Sales
{
    /// <summary>
    /// A sale offered to the player: it sells an in-app (paid in the store) or an in-game purchase
    /// (paid in resources), from its start time until its end time when it has them.
    /// </summary>
    public class SaleDynamicModel
    {
        public string id;
        public string in_app;
        public string in_game;
        public string sale_description;
        public int start_time;
        public int end_time;
    }
}
