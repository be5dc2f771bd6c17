namespace zaltanix.coreserver.calls
{
    /// <summary>The server sends back the voice it was sent.</summary>
    public class CallEcho : CallBase
    {
        public string voice;
    }
}
