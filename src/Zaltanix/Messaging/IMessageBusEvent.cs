namespace Zaltanix.Messaging
{
    /// <summary>What travels on a message bus.</summary>
    public interface IMessageBusEvent
    {
    }
}
