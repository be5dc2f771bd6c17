using Zaltanix.Messaging;
using Zenject;
using zaltanix.json;

namespace zaltanix.kernel
{
    /// <summary>
    /// The framework's project bindings: the kernel that sits on the project context, the restart
    /// manager, the global message bus and the JSON system.
    /// </summary>
    public class DIKernelInstaller : MonoInstaller
    {
        public Kernel kernel;

        public override void InstallBindings()
        {
            Container.Bind<Kernel>().FromInstance(kernel).AsSingle();
            Container.Bind<RestartManager>().AsSingle().NonLazy();
            // One bus for IMessageBus, IMessageBusGlobalSubscriber and MessageBus alike.
            Container.BindAllInterfacesAndSelf<MessageBus>().To<MessageBus>().AsSingle();
            Container.BindAllInterfacesAndSelf<JsonSystem>().To<JsonSystem>().AsSingle();
        }
    }
}
