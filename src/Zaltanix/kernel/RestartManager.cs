using Zenject;

namespace zaltanix.kernel
{
    /// <summary>Restarts the game from its initial scene; didRestart tells code still running from before that it happened.</summary>
    public class RestartManager
    {
        [Inject] private Kernel _kernel;

        public bool didRestart { get; private set; }

        public void Restart()
        {
            didRestart = true;
            _kernel.Restart();
        }
    }
}
