using Newtonsoft.Json.Linq;

namespace zaltanix.coreserver.protocol
{
    /// <summary>What the client posts for a call: who sends it, from which version of the game, and the call's own fields.</summary>
    public class CallRequest
    {
        public string version;
        public string id_user;
        public string session;
        public JObject data;
    }
}
