namespace zaltanix.coreserver.friends
{
    /// <summary>A friend of the player.</summary>
    public class FriendModel
    {
        public string id;
    }
}
