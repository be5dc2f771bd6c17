namespace zaltanix.coreserver.calls.buildingservice
{
    /// <summary>Creates a building of a template with its first level done, for gems.</summary>
    public class CallCreateInstantly : CallCreate
    {
    }
}
