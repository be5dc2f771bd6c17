namespace zaltanix.coreserver.calls.buildingservice
{
    /// <summary>Creates a building of a template and starts building its first level.</summary>
    public class CallCreate : CallBuilding
    {
        public string StaticId;
    }
}
