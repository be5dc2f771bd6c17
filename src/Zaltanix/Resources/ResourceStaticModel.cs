namespace zaltanix.resources
{
    /// <summary>A resource the player holds an amount of.</summary>
    public class ResourceStaticModel
    {
        public string id;
    }
}
