namespace zaltanix.coreserver.calls.buildingservice
{
    /// <summary>Stops a build and gives its price back.</summary>
    public class CallCancelLevelUp : CallBuilding
    {
    }
}
