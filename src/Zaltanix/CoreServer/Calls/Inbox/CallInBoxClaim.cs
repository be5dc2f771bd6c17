namespace zaltanix.coreserver.calls.inbox
{
    /// <summary>Claims a message of the player's inbox: the server gives its loot and removes it.</summary>
    public class CallInBoxClaim : CallBase
    {
        public string message;
    }
}
