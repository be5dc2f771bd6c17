namespace zaltanix.corebase
{
    /// <summary>A store purchase: sku is the product's id in the store; buying it gives amount1 of resource1.</summary>
    public class InAppStaticModel
    {
        public string id;
        public string code;
        public string sku;
        public string resource1;
        public int amount1;
    }
}
