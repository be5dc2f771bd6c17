using Zenject;

namespace zaltanix.coreserver.calls
{
    /// <summary>Makes a new call of any type, injected like one the container gives.</summary>
    public class CallFactory
    {
        [Inject] private DiContainer _container;

        public T Create<T>() where T : CallBase
        {
            return _container.Instantiate<T>();
        }
    }
}
