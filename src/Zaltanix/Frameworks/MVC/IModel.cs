namespace Zaltanix.Frameworks.MVC
{
    /// <summary>What a view shows: a model with an id.</summary>
    public interface IModel
    {
        string Id { get; }
    }
}
