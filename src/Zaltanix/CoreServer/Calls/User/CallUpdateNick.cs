namespace zaltanix.coreserver.calls.user
{
    /// <summary>Changes the player's nick.</summary>
    public class CallUpdateNick : CallBase
    {
        public string nick;
    }
}
