namespace zaltanix.coreserver.calls.inapp
{
    /// <summary>Claims an in-app that the store reports bought outside a purchase the game started (a restored or pending one).</summary>
    public class CallClaimInapp : CallInApp
    {
    }
}
