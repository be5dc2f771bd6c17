using zaltanix.coreserver.calls.gachas;

namespace Zaltanix.Core.Game.Base.Model.Inbox
{
    /// <summary>A message's body: its text, and the loot that claiming it gives.</summary>
    public class MessageBody
    {
        public MessageText text;
        public GachaPrizesModel[] loot = new GachaPrizesModel[0];
    }
}
