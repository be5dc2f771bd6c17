namespace zaltanix.coreserver.calls.buildingservice
{
    /// <summary>Boosts a building's production.</summary>
    public class CallBoost : CallBuilding
    {
    }
}
