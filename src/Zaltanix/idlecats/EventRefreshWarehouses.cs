/*
 * An empty message-bus event; only its type carries meaning.
 */
using Zaltanix.Messaging;

namespace zaltanix.idlecats 
{
	public class EventRefreshWarehouses : IMessageBusEvent
	{

	}
}
