/*
 * Installs the seasons feature into Zenject: factories that create Season and SeasonReward objects
 * behind their interfaces, and single shared instances of the two seasons warehouses and the
 * season system. BindAllInterfacesAndSelf with AsSingle makes every interface of those classes,
 * and the class itself, resolve to one instance.
 */
using Zaltanix.Core.Game.Base.System;
using UnityEngine;
using Zenject;
using Zaltanix.Assets.Game.Scripts.Managers.Player;
using Zaltanix.Assets.Game.Scripts.Warehouses;
using Zaltanix.Game.Scripts.Warehouses;
using Zaltanix.Core.Game.Base.Model.Seasons;

namespace Zaltanix.Assets.Game.Scripts.Installers
{
    public class DISeasonsInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // Factories
            Container.BindFactory<ISeason, SeasonFactory>().To<Season>();
            Container.BindFactory<ISeasonReward, SeasonRewardFactory>().To<SeasonReward>();

            // Warehouses
            Container.BindAllInterfacesAndSelf<SeasonsWarehouse>().To<SeasonsWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<SeasonRewardsWarehouse>().To<SeasonRewardsWarehouse>().AsSingle();

            // Systems
            Container.BindAllInterfacesAndSelf<SeasonSystem>().To<SeasonSystem>().AsSingle();
        }
    }
}
