namespace zaltanix.coreserver.calls.user
{
    /// <summary>Gives the server the device's push token and language.</summary>
    public class CallUserUpdateToken : CallBase
    {
        public string language;
        public string token;
    }
}
