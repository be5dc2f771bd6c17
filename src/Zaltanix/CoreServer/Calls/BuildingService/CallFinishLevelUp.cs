namespace zaltanix.coreserver.calls.buildingservice
{
    /// <summary>Ends a build whose time is over.</summary>
    public class CallFinishLevelUp : CallBuilding
    {
    }
}
