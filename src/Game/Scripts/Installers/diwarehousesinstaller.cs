/*
 * Registers eight warehouse singletons with the Zenject container, one each for buildings,
 * characters, inventories, items, players, progress, arenas and chests. Each pair binds the
 * concrete warehouse once as a non-lazy singleton, so it is built when the container starts. It
 * then maps IWarehouse<T> to that binding with FromResolve, so the interface and the concrete
 * class resolve to the same instance.
 */
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.corebase;
using Zaltanix.Game.Warehouses;
using System;
using Zaltanix.Assets.Game.Scripts.Warehouses;
using Zaltanix.Core.Game.Base.Warehouses;
using UnityEngine;
using Zenject;
using Zaltanix.Core.Game.Arenas;

namespace Game.Scripts.Installers
{
	public class DIWarehousesInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			// Without FromResolve the interface binding would be transient and would build a new
			// warehouse on each resolve instead of sharing the singleton.
			Container.Bind<IWarehouse<Building>>().To<BuildingWarehouse>().FromResolve();
			Container.Bind<BuildingWarehouse>().AsSingle().NonLazy();

			Container.Bind<IWarehouse<Character>>().To<CharacterWarehouse>().FromResolve();
			Container.Bind<CharacterWarehouse>().AsSingle().NonLazy();

			Container.Bind<IWarehouse<Inventory>>().To<InventoryWarehouse>().FromResolve();
			Container.Bind<InventoryWarehouse>().AsSingle().NonLazy();

			Container.Bind<IWarehouse<Item>>().To<ItemWarehouse>().FromResolve();
			Container.Bind<ItemWarehouse>().AsSingle().NonLazy();

			Container.Bind<IWarehouse<Player>>().To<PlayerWarehouse>().FromResolve();
			Container.Bind<PlayerWarehouse>().AsSingle().NonLazy();

			Container.Bind<IWarehouse<Zaltanix.Core.Game.Base.Model.Progress.Progress>>().To<ProgressWarehouse>().FromResolve();
			Container.Bind<ProgressWarehouse>().AsSingle().NonLazy();
            
			Container.Bind<IWarehouse<Arena>>().To<ArenasWarehouse>().FromResolve();
			Container.Bind<ArenasWarehouse>().AsSingle().NonLazy();

			Container.Bind<IWarehouse<ChestModel>>().To<ChestWarehouse>().FromResolve();
			Container.Bind<ChestWarehouse>().AsSingle().NonLazy();
		}
	}
}
