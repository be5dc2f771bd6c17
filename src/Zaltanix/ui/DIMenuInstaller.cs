using Zenject;
using zaltanix.injection;
using zaltanix.input;

namespace zaltanix.ui
{
    /// <summary>A scene's menus: the scene's menu provider and controller, its input module, and the injection of objects made at run time.</summary>
    public class DIMenuInstaller : MonoInstaller
    {
        public MenuProvider menuProvider;
        public MenuController menuController;
        public FilteredInputModule inputModule;

        public override void InstallBindings()
        {
            Container.Bind<MenuProvider>().FromInstance(menuProvider).AsSingle();
            Container.Bind<MenuController>().FromInstance(menuController).AsSingle();
            Container.Bind<FilteredInputModule>().FromInstance(inputModule).AsSingle();
            Container.Bind<InjectionSystem>().AsSingle().NonLazy();
        }
    }
}
