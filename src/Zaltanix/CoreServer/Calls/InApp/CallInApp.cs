namespace zaltanix.coreserver.calls.inapp
{
    /// <summary>Claims what an in-app purchase gives; the server answers with the purchase's transaction id.</summary>
    public class CallInApp : CallBase
    {
        public string inApp;
        public string tid;
    }
}
