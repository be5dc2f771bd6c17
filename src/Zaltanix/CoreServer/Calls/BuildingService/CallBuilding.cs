namespace zaltanix.coreserver.calls.buildingservice
{
    /// <summary>An action on one of the player's buildings at a time; the server answers with the building's id.</summary>
    public abstract class CallBuilding : CallBase
    {
        public string Id;
        public int Time;
        public string buildingId;
    }
}
