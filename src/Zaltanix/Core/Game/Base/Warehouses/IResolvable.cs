namespace Zaltanix.Core.Game.Base.Warehouses
{
    /// <summary>
    /// A warehouse object that refers to objects of other warehouses by id and links them when its
    /// warehouse resolves it.
    /// </summary>
    public interface IResolvable
    {
        void ResolveReferences();
    }
}
