namespace zaltanix.coreserver.friends
{
    /// <summary>A player suggested as a friend.</summary>
    public class SuggestedFriendsModel
    {
        public string id;
    }
}
