namespace zaltanix.coreserver.calls.inapp
{
    /// <summary>Buys an in-game purchase: the server takes its price from the user's resources and gives what it gives.</summary>
    public class CallInGame : CallBase
    {
        public string inGame;
    }
}
