namespace zaltanix.coreserver.calls.buildingservice
{
    /// <summary>Gives the player what a building stored.</summary>
    public class CallCollect : CallBuilding
    {
    }
}
