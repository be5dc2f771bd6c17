namespace zaltanix.resources
{
    /// <summary>A resource the player holds an amount of.</summary>
    public class ResourceStaticModel
    {
        public string id;

        /// <summary>The most of it a player can hold.</summary>
        public int max_amount;

        /// <summary>Gems a unit costs when bought with gems.</summary>
        public float premium_price;
    }
}
