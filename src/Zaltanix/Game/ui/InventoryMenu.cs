/*
 * Shows two of the local player's inventories in two widgets: the inventory with template id
 * "PLAYERBASE" in inventoryWidget and the one with "EQUIPMENT" in equipmentWidget. The first
 * Initialize resolves the item system, the inventory warehouse and the "localplayer" dynamic model
 * from the Zenject scene container. Every Initialize call then finds each inventory's dynamic
 * model by template id, fetches the matching Inventory from the warehouse by its id, and enables
 * the widget. OnDisable disables both widgets.
 */
using zaltanix.corebase;
using zaltanix.corebase.battle;
using zaltanix.corebase.user;
using zaltanix.ui;
using Zaltanix.Game.UI;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using Zaltanix.Frameworks.MVC;

namespace zaltanix.game.ui
{
    public class InventoryMenu : BasicMenu
    {
        public InventoryWidget equipmentWidget;
        public InventoryWidget inventoryWidget;

        /// <summary>
        /// Resolved only on the first Initialize; later calls reuse them.
        /// </summary>
        Zenject.DiContainer _container;
        ItemSystem _itemSystem;
        Zaltanix.Core.Game.Base.Warehouses.IWarehouse<corebase.Inventory> _inventoryWarehouse;
        IGameDynamicModel _gameDynamicModel;

        public void Initialize()
        {
            if (_container == null)
            {
                _container = GameObject.FindObjectOfType<Zenject.SceneContext>().Container;
                _itemSystem = _container.Resolve<ItemSystem>();
                _inventoryWarehouse = _container.Resolve<Zaltanix.Core.Game.Base.Warehouses.IWarehouse<corebase.Inventory>>();
                _gameDynamicModel = _container.Resolve<IGameDynamicModel>("localplayer");
            }

            InventoryDynamicModel inventoryDynamicModel = _gameDynamicModel.GetInventoryByTemplateId("PLAYERBASE");
            // The dynamic model supplies only the id; the widget receives the warehouse's
            // Inventory object for that id.
            Inventory inventory = _inventoryWarehouse.Find(inventoryDynamicModel.id);
            inventoryWidget.SetInventory(inventory);
            inventoryWidget.Enable();

            inventoryDynamicModel = _gameDynamicModel.GetInventoryByTemplateId("EQUIPMENT");
            inventory = _inventoryWarehouse.Find(inventoryDynamicModel.id);
            equipmentWidget.SetInventory(inventory);
            equipmentWidget.Enable();
        }

        void OnDisable()
        {
            equipmentWidget.Disable();
            inventoryWidget.Disable();
        }
    }
}
