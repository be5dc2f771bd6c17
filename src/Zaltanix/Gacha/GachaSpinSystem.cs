using System;
using Zenject;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.gachas;

namespace zaltanix.gacha
{
    /// <summary>Spins the gachas: the server draws the prizes and gives them; failure is given the call's error code.</summary>
    public class GachaSpinSystem
    {
        [Inject] private CallFactory _callFactory;

        public void LaunchSpin(string id, Action<GachaPrizesModel[]> success, Action<int> failure)
        {
            CallSpinLaunch call = _callFactory.Create<CallSpinLaunch>();
            call.spin = id;
            call.Call(reply => success?.Invoke(call.prizes), reply => failure?.Invoke(call.errorCode));
        }
    }
}
