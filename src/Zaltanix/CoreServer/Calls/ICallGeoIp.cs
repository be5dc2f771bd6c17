using System;

namespace zaltanix.coreserver.calls
{
    /// <summary>Asks the geo-IP service where the player is; geoData keeps the last answer.</summary>
    public interface ICallGeoIp
    {
        GeoIpResult geoData { get; }

        void Localize(Action<GeoIpResult> success, Action failure);
    }
}
