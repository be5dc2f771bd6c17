using System;

namespace zaltanix.coreserver
{
    /// <summary>Where the game server and the geo-IP service are, and how the client logs in.</summary>
    [Serializable]
    public class CoreServerSettings
    {
        public string serverUrl = "http://127.0.0.1:8642/";
        public string geoIpUrl = "http://127.0.0.1:8642/geoip/json.gp";

        /// <summary>Log in as ForcedUserId instead of the stored user.</summary>
        public bool ForceUserId;
        public string ForcedUserId = string.Empty;

        /// <summary>With ForceUserId: register when the forced user does not exist.</summary>
        public bool ForceRegister;

        public bool AvoidSocialLinking;
    }
}
