namespace zaltanix.coreserver.calls
{
    /// <summary>An action on the player's items or inventories at a time.</summary>
    public abstract class CallItem : CallBase
    {
        public int Time;
    }
}
