namespace zaltanix.coreserver.calls.user
{
    /// <summary>Asks whether a social network account (its id) is linked to a user; fails with SocialNetworkLinkDoesNotExist when it is not.</summary>
    public class CallCheckLink : CallBase
    {
        public string id;
    }
}
