namespace zaltanix.coreserver.calls.inapp
{
    /// <summary>Asks the server whether a purchase's transaction id is one it granted.</summary>
    public class CallTestTid : CallBase
    {
        public string tid;
        public bool v;
    }
}
