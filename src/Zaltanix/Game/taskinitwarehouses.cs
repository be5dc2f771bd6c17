/*
 * Rebuilds the runtime warehouses from the local player's dynamic model and the static model, then
 * completes within the same call. For most kinds, each saved entry is paired with the static
 * template named by its templateId, registered under its id, and ResolvePending runs once after
 * the whole kind is registered. Kinds are filled in a fixed order, with the sales system refreshed
 * last.
 */
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Quests.Warehouse;
using zaltanix.buildings;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.inapp;
using zaltanix.taskmanager;
using Zaltanix.Game.Warehouses;
using UnityEngine;
using Zenject;

namespace zaltanix.game
{
    public class TaskInitWarehouses : zaltanix.taskmanager.Task
    {
        #region FIELDS

        [Inject(Id = "localplayer")] IGameDynamicModel _gameDynamicModel;
        [Inject] IGameStaticModel _gameStaticModel;
        [Inject] IWarehouse<Building> _buildingWarehouse;
        [Inject] IWarehouse<Character> _characterWarehouse;
		[Inject] IWarehouse<Inventory> _inventoryWarehouse;
		[Inject] IWarehouse<Item> _itemWarehouse;
		[Inject] IWarehouse<Player> _playerWarehouse;
		[Inject] ISalesSystem _salesSystem;
		[Inject] IWarehouse<Arena> _arenasWarehouse;
		[Inject] IWarehouse<IIncrementalSale> _incrementalSalesWarehouse;
		[Inject] IncrementalSaleFactory _incrementalSaleFactory;
		[Inject] ICharacterFactory<Character, CharacterStaticModel, CharacterDynamicModel> _characterFactory;
		[Inject] IWarehouse<ChestModel> _chestWarehouse;
		[Inject] ChestFactory _chestFactory;
		[Inject] DiContainer _zenject;

		#endregion

		protected override void DoStart()
        {
            // Clearing first keeps objects from an earlier run out of the rebuilt warehouses; the
            // character warehouse is cleared inside InitCharacterWarehouse instead.
            _buildingWarehouse.Clear();
			_inventoryWarehouse.Clear();
			_itemWarehouse.Clear();
			_playerWarehouse.Clear();
			_arenasWarehouse.Clear();
			
			foreach(string buildingId in _gameDynamicModel.Buildings)
			{
				BuildingDynamicModel buildingData = _gameDynamicModel.GetBuilding(buildingId);
				BuildingStaticModel buildingStaticModel = _gameStaticModel.GetBuilding(buildingData.templateId);
				// Resolving from the container rather than using new lets Zenject fill the
				// building's injected members before Init runs.
				Building building = _zenject.Resolve<Building>();
				building.Init(buildingStaticModel, buildingData);
				_buildingWarehouse.Register(buildingId, building);
            }
			_buildingWarehouse.ResolvePending();

			foreach(string itemId in _gameDynamicModel.Items)
			{
				ItemDynamicModel itemData = _gameDynamicModel.GetItem(itemId);
				ItemStaticModel itemStaticModel = _gameStaticModel.GetItem(itemData.templateId);
				Item item = _zenject.Resolve<Item>();
				item.Init(itemStaticModel, itemData);
				_itemWarehouse.Register(itemId, item);
			}
			_itemWarehouse.ResolvePending();

			// Inventories come after items because each inventory is given the item warehouse,
			// which by then holds every item.
			foreach(string inventoryId in _gameDynamicModel.Inventories)
			{
				InventoryDynamicModel inventoryData = _gameDynamicModel.GetInventory(inventoryId);
				InventoryStaticModel inventoryStaticModel = _gameStaticModel.GetInventory(inventoryData.templateId);
				Inventory inventory = _zenject.Resolve<Inventory>();
				inventory.Init(inventoryStaticModel, inventoryData,_itemWarehouse,_gameDynamicModel);
				_inventoryWarehouse.Register(inventoryId, inventory);
			}
			_inventoryWarehouse.ResolvePending();

			InitCharacterWarehouse(_gameDynamicModel, _gameStaticModel, _characterWarehouse, _characterFactory);

			foreach (string playerId in _gameDynamicModel.Players)
			{
				PlayerDynamicModel playerData = _gameDynamicModel.GetPlayer(playerId);
				// Players have no static template; Init takes only the saved data.
				Player player = _zenject.Resolve<Player>();
				player.Init(playerData);
				_playerWarehouse.Register(playerId, player);
			}
			_playerWarehouse.ResolvePending();

			// Arenas come from the static model alone, so every defined arena is registered. They
			// are built with new instead of the container and resolved with ResolveAllReferences
			// rather than ResolvePending.
			foreach (string arenaId in _gameStaticModel.Arenas)
			{
				ArenaStaticModel arenaModel = _gameStaticModel.GetArena(arenaId);
				Arena arena = new Arena(arenaModel);
				_arenasWarehouse.Register(arenaId, arena);
			}
			_arenasWarehouse.ResolveAllReferences();
			
			foreach (string saleId in _gameDynamicModel.IncrementalSales)
			{
				var saleData = _gameDynamicModel.GetIncrementalSale(saleId);

				// Ids whose data lookup returns null are skipped, so the warehouse can hold fewer
				// entries than the id list.
				if (saleData == null)
				{
					continue;
				}
				var saleModel = _incrementalSaleFactory.Create();
				
				saleModel.AssociateWith(saleData);
				_incrementalSalesWarehouse.Register(saleId, saleModel);
			}
			_incrementalSalesWarehouse.ResolvePending();
			
			#region CHESTS
			
			// Player chests and free chests go into the same warehouse; an entry is skipped when
			// either its data or its template lookup returns null.
			foreach (string chestId in _gameDynamicModel.PlayerChests)
			{
				var chestData = _gameDynamicModel.GetPlayerChest(chestId);
				
				if (chestData == null)
				{
					continue;
				}

				var chestStaticModel = _gameStaticModel.GetChest(chestData.templateId);

				if (chestStaticModel == null)
				{
					continue;
				}
				
				var chestModel = _chestFactory.Create();

				chestModel.Init(chestData, chestStaticModel);
				// Registered under the id stored in the chest data, not the list key, so chests
				// from both lists are keyed by their data id.
				_chestWarehouse.Register(chestData.id, chestModel);
			}
			
			foreach (string chestId in _gameDynamicModel.FreeChests)
			{
				var chestData = _gameDynamicModel.GetFreeChest(chestId);
				
				if (chestData == null)
				{
					continue;
				}

				var chestStaticModel = _gameStaticModel.GetChest(chestData.templateId);

				if (chestStaticModel == null)
				{
					continue;
				}
				
				var chestModel = _chestFactory.Create();

				chestModel.Init(chestData, chestStaticModel);
				_chestWarehouse.Register(chestData.id, chestModel);
			}
			
			// One ResolvePending covers both chest loops, after every chest from either list is
			// registered.
			_chestWarehouse.ResolvePending();

			#endregion

			_salesSystem.RefreshWarehouses();
			
			Complete();
        }
        
        #region UTILS

        /// <summary>
        /// Clears the character warehouse and registers every character in the Characters list. It
        /// then registers the main character from GetMainCharacter separately and resolves pending
        /// references once at the end.
        /// </summary>
        public static void InitCharacterWarehouse(IGameDynamicModel gameDynamicModel,
			IGameStaticModel gameStaticModel,
			IWarehouse<Character> characterWarehouse, ICharacterFactory<Character, CharacterStaticModel, CharacterDynamicModel> characterFactory)
		{
			characterWarehouse.Clear();
			foreach (string characterId in gameDynamicModel.Characters)
			{
				CharacterDynamicModel dynamicModel = gameDynamicModel.GetCharacter(characterId);
				InitCharacter(dynamicModel, gameStaticModel, characterWarehouse, characterFactory);
			}
			InitCharacter(gameDynamicModel.GetMainCharacter(), gameStaticModel, characterWarehouse, characterFactory);
			characterWarehouse.ResolvePending();

		}

		private static void InitCharacter(CharacterDynamicModel dynamicModel, IGameStaticModel gameStaticModel,
			IWarehouse<Character> characterWarehouse, ICharacterFactory<Character, CharacterStaticModel, CharacterDynamicModel> characterFactory)
		{
			// Each character is built by the factory from its data and the template named by its
			// templateId, then keyed by the id in its own data.
			CharacterStaticModel staticModel = gameStaticModel.GetCharacter(dynamicModel.templateId);
			Character character = characterFactory.Create(staticModel, dynamicModel);
			characterWarehouse.Register(dynamicModel.id, character);
		}

        #endregion
    }
}
