using zaltanix.coreserver.calls;

namespace zaltanix.idlecats
{
    /// <summary>A gold bird caught for gems: the server draws the prize (prizeGems) and keeps it for CallDroneClaim.</summary>
    public class CallDroneKill : CallBase
    {
        public int prizeGems;
    }
}
