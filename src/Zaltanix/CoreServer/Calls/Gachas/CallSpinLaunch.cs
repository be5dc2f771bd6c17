using Zaltanix.Kernel;
using Zenject;

namespace zaltanix.coreserver.calls.gachas
{
    /// <summary>Spins a gacha: the server draws its prizes and gives them. The prizes are sent on the global bus before success runs.</summary>
    public class CallSpinLaunch : CallBase
    {
        [Inject] private IMessageBusGlobalSubscriber _messageBus;

        public string spin;
        public GachaPrizesModel[] prizes;

        protected override void OnSuccess()
        {
            _messageBus.Notify(new EventGachaCallSuccessful { prizes = prizes });
        }
    }
}
