namespace zaltanix.corebase
{
    /// <summary>A purchase paid with a resource: it costs cost_amount of cost_resource and gives amount of resource.</summary>
    public class InGameStaticModel
    {
        public string id;
        public string code;
        public string resource;
        public int amount;
        public string cost_resource;
        public int cost_amount;
    }
}
