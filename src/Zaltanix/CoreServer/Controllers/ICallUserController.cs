using System;
using zaltanix.coreserver.calls;

namespace zaltanix.coreserver.controllers
{
    /// <summary>Registers or logs in the local user; failure gets the call's result and error code.</summary>
    public interface ICallUserController
    {
        void Register(Action success, Action<int, int> failure, GeoIpResult geoData);

        void Login(Action success, Action<int, int> failure, GeoIpResult geoData);
    }
}
