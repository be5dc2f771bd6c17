using Newtonsoft.Json.Linq;

namespace zaltanix.coreserver.protocol
{
    /// <summary>What the client posts for a call: who sends it, and the call's own fields.</summary>
    public class CallRequest
    {
        public string id_user;
        public string session;
        public JObject data;
    }
}
