namespace zaltanix.coreserver.calls.buildingservice
{
    /// <summary>Stores what a building produced up to the time sent.</summary>
    public class CallProduce : CallBuilding
    {
    }
}
