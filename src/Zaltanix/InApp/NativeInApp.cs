namespace zaltanix.inapp
{
    /// <summary>A product as the store lists it: its sku and its price in the player's currency.</summary>
    public class NativeInApp
    {
        public string sku;
        public string price;
        public float priceValue;
        public string currencySymbol;
    }
}
