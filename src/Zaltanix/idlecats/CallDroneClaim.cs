using zaltanix.coreserver.calls;

namespace zaltanix.idlecats
{
    /// <summary>Gives the player the gems of the last gold bird caught (after its video); the server sends the new resources.</summary>
    public class CallDroneClaim : CallBase
    {
    }
}
