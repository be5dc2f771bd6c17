namespace zaltanix.corebase
{
    /// <summary>An inventory template with size slots.</summary>
    public class InventoryStaticModel
    {
        public string id;
        public int size;
    }
}
