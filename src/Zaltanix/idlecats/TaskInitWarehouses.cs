/*
 * Initializes the local player's dynamic model and subscribes to gacha-success and
 * refresh-warehouses events, each of which refreshes that model's warehouses. It then asks the
 * sales system to refresh its warehouses and completes.
 */
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using zaltanix.corebase;
using zaltanix.coreserver.calls.gachas;
using zaltanix.inapp;
using zaltanix.kernel;
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.idlecats {
  public class TaskInitWarehouses : Task {

    [Inject(Id = "localplayer")] private IGameDynamicModel _gameDynamicModel;
    [Inject] private ISalesSystem _salesSystem;
    [Inject] private IMessageBusGlobalSubscriber _messageBus;

    protected override void DoStart() {
      ((GameDynamicModel) _gameDynamicModel).Init();
      
      // Nothing in this task unsubscribes, so the refreshes keep happening after it completes.
      _messageBus.Subscribe<EventGachaCallSuccessful>(RefreshMainWarehouse);
      _messageBus.Subscribe<EventRefreshWarehouses>(RefreshMainWarehouse);
      
      _salesSystem.RefreshWarehouses();
      Complete();
    }

    protected void RefreshMainWarehouse(IMessageBusEvent ev) {
      ((GameDynamicModel) _gameDynamicModel).RefreshWarehouses();
    }
  }
}
