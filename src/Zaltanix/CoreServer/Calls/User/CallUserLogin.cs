using System.Collections.Generic;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    /// <summary>
    /// Logs in as the stored user (or the forced one). It sends the CRC of each section of static
    /// data the client holds, and the server sends again only the sections whose CRC differs.
    /// </summary>
    public class CallUserLogin : CallBase
    {
        [Inject] private CoreServerSettings _settings;

        public string user;
        public string country;
        public Dictionary<string, string> crc;
        public string session;

        protected override object Request()
        {
            user = _settings.ForceUserId ? _settings.ForcedUserId
                : string.IsNullOrEmpty(gameData.LocalUserId) ? userModel.id_user : gameData.LocalUserId;
            crc = gameData.GetCrcs();
            return this;
        }
    }
}
