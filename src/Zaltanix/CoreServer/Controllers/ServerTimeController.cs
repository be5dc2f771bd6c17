using System;
using Zaltanix.Core.Game.Utils;

namespace zaltanix.coreserver.controllers
{
    /// <summary>
    /// The server's clock: the time of the last answer from the server, moved on by the game's own
    /// time since then.
    /// </summary>
    public class ServerTimeController : ITimeProvider
    {
        private double _serverReferenceTime;
        private float _syncedAt;

        /// <summary>The server's unix time at the last sync; setting it syncs the clock.</summary>
        public int ServerReferenceTime
        {
            get { return (int)_serverReferenceTime; }
            set { Sync(value); }
        }

        /// <summary>Syncs the clock to the server's unix time, with its fraction of a second.</summary>
        public void Sync(double serverTime)
        {
            _serverReferenceTime = serverTime;
            _syncedAt = UnityEngine.Time.realtimeSinceStartup;
        }

        public int Time => GetServerTimestamp();

        public double GetTime()
        {
            return _serverReferenceTime + (UnityEngine.Time.realtimeSinceStartup - _syncedAt);
        }

        public int GetServerTimestamp()
        {
            return (int)Math.Floor(GetTime());
        }

        public DateTime GetServerTime()
        {
            return DateTimeOffset.FromUnixTimeSeconds(GetServerTimestamp()).UtcDateTime;
        }
    }
}
