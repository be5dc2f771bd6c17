namespace zaltanix.coreserver.calls.buildingservice
{
    /// <summary>Builds the next level at once, for gems.</summary>
    public class CallLevelUpInstantly : CallBuilding
    {
    }
}
