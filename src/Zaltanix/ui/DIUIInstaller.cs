/*
 * Registers services with Zenject: the inspector's GameSettings instance, plus container-built
 * ColorLibrary and VideoAdSystem singletons.
 */
using Zaltanix.Core.Game.Authentication;
using Zaltanix.Core.Game.Utils;
using Zenject;
using zaltanix.corebase;
using zaltanix.video;

namespace zaltanix.ui
{
    /// <summary>The project's interface services: the game's settings, its colours, video ads and sign-in.</summary>
    public class DIUIInstaller : MonoInstaller
    {
        public GameSettings gameSettings = new GameSettings();

        public override void InstallBindings()
        {
            Container.Bind<GameSettings>().FromInstance(gameSettings).AsSingle();
            Container.Bind<ColorLibrary>().AsSingle();
            Container.Bind<VideoAdSystem>().AsSingle();
            // Code that asks for IAuthenticationSystem gets the Google Play implementation.
            Container.Bind<IAuthenticationSystem>().To<GooglePlayAuthenticationSystem>().AsSingle();
        }
    }
}
