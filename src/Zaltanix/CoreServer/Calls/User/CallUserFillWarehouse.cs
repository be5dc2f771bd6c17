namespace zaltanix.coreserver.calls.user
{
    /// <summary>Fills a resource up to a share of its storage, paid in gems.</summary>
    public class CallUserFillWarehouse : CallBase
    {
        public string resource;
        public float percentage;
    }
}
