namespace Zaltanix.Core.Game.Base.Model.Inbox
{
    /// <summary>A message in the player's inbox: who sent it, when it expires (unix time), its title and its body with the loot it gives.</summary>
    public class InBoxModel
    {
        public string id;
        public string from;
        public int expiration;
        public MessageText title;
        public MessageBody body;
    }
}
