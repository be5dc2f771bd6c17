namespace zaltanix.coreserver.calls.progress
{
    /// <summary>Sets the level the player reached in a chapter.</summary>
    public class CallProgressSet : CallBase
    {
        public string chapter;
        public int currentLevel;
    }
}
