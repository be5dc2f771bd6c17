namespace zaltanix.coreserver.calls.buildingservice
{
    /// <summary>Starts building the next level.</summary>
    public class CallLevelUp : CallBuilding
    {
    }
}
