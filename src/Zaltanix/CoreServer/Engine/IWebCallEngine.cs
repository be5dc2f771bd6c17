using System;

namespace zaltanix.coreserver.engine
{
    /// <summary>Sends the client's calls to the game server.</summary>
    public interface IWebCallEngine
    {
        /// <summary>Posts a call's JSON; reply gets the server's answer, failure the reason the server could not be reached.</summary>
        void Send(string callName, string json, Action<string> reply, Action<string> failure);
    }
}
