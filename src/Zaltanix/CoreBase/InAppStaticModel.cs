namespace zaltanix.corebase
{
    /// <summary>
    /// A store purchase: sku is the product's id in the store; buying it gives amount1 of resource1
    /// (and amount2 of resource2, when it has a second). The shop shows it in its category, with its
    /// icon and featured banner, at pseudoprice while the store's own price is unknown.
    /// </summary>
    public class InAppStaticModel
    {
        public string id;
        public string code;
        public string sku;
        public string resource1;
        public int amount1;
        public string resource2;
        public int amount2;
        public string icon;
        /// <summary>The key of its featured banner (colour and text), or empty.</summary>
        public string featured;
        public double pseudoprice;
        public int category_id;

        /// <summary>The resource of a slot, from 0; null for a slot the purchase does not have.</summary>
        public string GetResourceType(int slot)
        {
            switch (slot)
            {
                case 0: return resource1;
                case 1: return resource2;
                default: return null;
            }
        }

        public int GetResourceAmount(int slot)
        {
            switch (slot)
            {
                case 0: return amount1;
                case 1: return amount2;
                default: return 0;
            }
        }
    }
}
