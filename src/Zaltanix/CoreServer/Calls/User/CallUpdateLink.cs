namespace zaltanix.coreserver.calls.user
{
    /// <summary>Links a social network account (its id, on that network) to a user.</summary>
    public class CallUpdateLink : CallBase
    {
        public string idUser;
        public string id;
        public string socialNetwork;
    }
}
