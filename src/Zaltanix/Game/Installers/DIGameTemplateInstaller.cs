using Zenject;
using zaltanix.gacha;
using zaltanix.inapp;
using Zaltanix.Core.Game.Base.Systems;

namespace Zaltanix.Game.Installers
{
    /// <summary>
    /// The template game's models: its static data and the local player's data, one of each for
    /// their interfaces and their own types; and its purchase, gacha and inbox systems.
    /// </summary>
    public class DIGameTemplateInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<GameStaticModel>().To<GameStaticModel>().AsSingle();
            Container.BindAllInterfacesAndSelf<GameDynamicModel>().WithId("localplayer").To<GameDynamicModel>().AsSingle();

            Container.BindAllInterfacesAndSelf<NativeInAppSystem>().To<NativeInAppSystem>().AsSingle().NonLazy();
            Container.BindAllInterfacesAndSelf<InAppSystem>().To<InAppSystem>().AsSingle();
            Container.BindAllInterfacesAndSelf<InGameSystem>().To<InGameSystem>().AsSingle();
            Container.Bind<GachaSpinSystem>().AsSingle();
            Container.Bind<CoreInBoxSystem>().AsSingle();
        }
    }
}
