using Newtonsoft.Json.Linq;

namespace zaltanix.coreserver.protocol
{
    /// <summary>
    /// The server's answer to a call: its result and error code, the server's time, the call's
    /// output fields, and the parts of the user, the static data and the player's data that changed.
    /// </summary>
    public class CallResponse
    {
        public int result;
        public int errorCode;
        public double serverTime;
        public JObject reply;
        public JObject user;
        public JObject gameData;
        public JObject dynamicData;
    }
}
