namespace zaltanix.coreserver.engine
{
    /// <summary>Sends the client's calls to the game server.</summary>
    public interface IWebCallEngine
    {
    }
}
