using System;
using UnityEngine;
using Zenject;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;

namespace zaltanix.coreserver.controllers
{
    /// <summary>Registers and logs in through CallUserRegister and CallUserLogin.</summary>
    public class CallUserController : ICallUserController
    {
        [Inject] private CallFactory _callFactory;

        public void Register(Action success, Action<int, int> failure, GeoIpResult geoData)
        {
            CallUserRegister call = _callFactory.Create<CallUserRegister>();
            call.device = SystemInfo.deviceModel;
            call.country = geoData?.geoplugin_countryCode;
            call.Call(reply => success(), reply => failure(reply.result, reply.errorCode));
        }

        public void Login(Action success, Action<int, int> failure, GeoIpResult geoData)
        {
            CallUserLogin call = _callFactory.Create<CallUserLogin>();
            call.country = geoData?.geoplugin_countryCode;
            call.Call(reply => success(), reply => failure(reply.result, reply.errorCode));
        }
    }
}
