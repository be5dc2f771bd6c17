using Zaltanix.Messaging;

namespace zaltanix.corebase
{
    /// <summary>Sent when the client's state no longer matches the server's and must be synced again.</summary>
    public class SyncErrorEvent : IMessageBusEvent
    {
    }
}
