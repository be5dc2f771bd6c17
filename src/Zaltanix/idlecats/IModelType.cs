namespace zaltanix.idlecats
{
    /// <summary>A run-time model that a ModelManager keeps (the farms of FarmSystem).</summary>
    public interface IModelType
    {
    }
}
