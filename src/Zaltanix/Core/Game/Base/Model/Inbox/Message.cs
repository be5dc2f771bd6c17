namespace Zaltanix.Core.Game.Base.Model.Inbox
{
    /// <summary>A message of the player's inbox, as the inbox system gives it, over the message's data.</summary>
    public class Message
    {
        private readonly InBoxModel _data;

        public Message(InBoxModel data)
        {
            _data = data;
        }

        public string id => _data.id;

        public string from => _data.from;

        public int expiration => _data.expiration;

        public MessageText title => _data.title ?? new MessageText();

        public MessageBody body => _data.body ?? new MessageBody();
    }
}
