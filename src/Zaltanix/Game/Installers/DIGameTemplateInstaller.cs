using Zenject;

namespace Zaltanix.Game.Installers
{
    /// <summary>
    /// The template game's models: its static data and the local player's data, one of each for
    /// their interfaces and their own types.
    /// </summary>
    public class DIGameTemplateInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<GameStaticModel>().To<GameStaticModel>().AsSingle();
            Container.BindAllInterfacesAndSelf<GameDynamicModel>().WithId("localplayer").To<GameDynamicModel>().AsSingle();
        }
    }
}
