using Zaltanix.Kernel;
using Zenject;
using zaltanix.corebase;

namespace zaltanix.kernel
{
    /// <summary>
    /// Restarts the game from its initial scene, where it logs in again; didRestart tells code still
    /// running from before that it happened. A sync error (the client out of step with the server)
    /// restarts it too.
    /// </summary>
    public class RestartManager
    {
        [Inject] private Kernel _kernel;

        [Inject]
        private void OnInject(IMessageBusGlobalSubscriber messageBus)
        {
            messageBus.Subscribe<SyncErrorEvent>(syncError => Restart());
        }

        public bool didRestart { get; private set; }

        public void Restart()
        {
            didRestart = true;
            _kernel.Restart();
        }
    }
}
