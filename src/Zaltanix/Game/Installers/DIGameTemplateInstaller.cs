using Zenject;
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.corebase;

namespace Zaltanix.Game.Installers
{
    /// <summary>
    /// The template game's models (its static data and the local player's data, one of each for
    /// their interfaces and their own types), its systems, and the domain objects its tasks make.
    /// </summary>
    public class DIGameTemplateInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<GameStaticModel>().To<GameStaticModel>().AsSingle();
            Container.BindAllInterfacesAndSelf<GameDynamicModel>().WithId("localplayer").To<GameDynamicModel>().AsSingle();

            Container.Bind<BuildingSystem>().AsSingle();
            Container.Bind<ItemSystem>().AsSingle();

            Container.Bind<Building>();
            Container.Bind<Item>();
            Container.Bind<Inventory>();
            Container.Bind<Player>();
            Container.Bind<ICharacterFactory<Character, CharacterStaticModel, CharacterDynamicModel>>().To<CharacterFactory>().AsSingle();
            Container.BindFactory<ChestModel, ChestFactory>();
        }
    }
}
