using System;
using UnityEngine;
using Zenject;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;

namespace zaltanix.coreserver.controllers
{
    /// <summary>Registers and logs in through CallUserRegister and CallUserLogin; the user's view then shows the signed-in user.</summary>
    public class CallUserController : ICallUserController
    {
        [Inject] private CallFactory _callFactory;
        [Inject] private UserController _userController;
        [Inject(Id = "localplayer")] private UserModel _userModel;

        public void Register(Action success, Action<int, int> failure, GeoIpResult geoData)
        {
            CallUserRegister call = _callFactory.Create<CallUserRegister>();
            call.device = SystemInfo.deviceModel;
            call.country = geoData?.geoplugin_countryCode;
            call.Call(reply => SignedIn(success), reply => failure(reply.result, reply.errorCode));
        }

        public void Login(Action success, Action<int, int> failure, GeoIpResult geoData)
        {
            CallUserLogin call = _callFactory.Create<CallUserLogin>();
            call.country = geoData?.geoplugin_countryCode;
            call.Call(reply => SignedIn(success), reply => failure(reply.result, reply.errorCode));
        }

        private void SignedIn(Action success)
        {
            _userController.Show(_userModel);
            success();
        }
    }
}
