using Zaltanix.Messaging;

namespace zaltanix.coreserver.calls.gachas
{
    /// <summary>Sent when a call gave gacha prizes, before the call's own success callback runs.</summary>
    public class EventGachaCallSuccessful : IMessageBusEvent
    {
        public GachaPrizesModel[] prizes;
    }
}
