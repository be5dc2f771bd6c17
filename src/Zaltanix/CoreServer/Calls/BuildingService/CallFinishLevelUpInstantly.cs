namespace zaltanix.coreserver.calls.buildingservice
{
    /// <summary>Ends a build now, for the gems its remaining time costs.</summary>
    public class CallFinishLevelUpInstantly : CallBuilding
    {
    }
}
