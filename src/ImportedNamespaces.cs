// Namespaces that first-commit files import but whose types none of them uses (their other files
// are not part of the project): declared here, empty, so that those imports stay as they are.
namespace coreserver.controllers { }
namespace debugger { }
namespace timeTravel { }
namespace zaltanix.core.global.game { }
namespace zaltanix.core.utils { }
namespace zaltanix.corebase.battle { }
namespace zaltanix.corebase.character { }
namespace zaltanix.corebase.Hero { }
namespace zaltanix.corebase.inventory { }
namespace zaltanix.corebase.Upgrade { }
namespace zaltanix.coreserver.calls.buildingservice.booster { }
namespace zaltanix.coreserver.errors { }
namespace zaltanix.utils { }
namespace Zaltanix.Assets.Game.Scripts.Managers.Player { }
namespace Zaltanix.Core.Game.DataProvider.RemoteConfig { }
namespace Zaltanix.Core.Game.Quests.Warehouse { }
namespace Zaltanix.Frameworks.MicroTasks { }
namespace Zaltanix.Frameworks.State { }
namespace Zaltanix.Game.Resources { }
namespace Zaltanix.Kernel.Services.Time { }
namespace Zaltanix.Kernel.Warehouses { }
namespace Zaltanix.Multilang { }
namespace Zaltanix.Multilang.Controllers { }
