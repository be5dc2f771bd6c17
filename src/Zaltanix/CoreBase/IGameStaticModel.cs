namespace zaltanix.corebase
{
    /// <summary>The game's static data, as the server sends it.</summary>
    public interface IGameStaticModel
    {
    }
}
