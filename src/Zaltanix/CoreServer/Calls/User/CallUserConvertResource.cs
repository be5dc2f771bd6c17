using Zenject;

namespace zaltanix.coreserver.calls.user
{
    /// <summary>Buys an amount of a resource with gems.</summary>
    public class CallUserConvertResource : CallBase
    {
        public string resource;
        public int amount;

        public class Factory : PlaceholderFactory<CallUserConvertResource>
        {
        }
    }
}
