/*
 * Closes the generic corebase GameStaticModel over this game's concrete static data types, such as
 * in-app, resources, characters, levelling, items, buildings, arenas and quests, without adding
 * members.
 */
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.resources;
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Game.Base.Model.Quests;
using debugger;

namespace Zaltanix.Game
{
    public class GameStaticModel : zaltanix.corebase.GameStaticModel<
        InAppStaticModel, InGameStaticModel, ResourceStaticModel, CharacterStaticModel, LevelingStaticModel, 
        ItemStaticModel, BuildingStaticModel, InventoryStaticModel, ConfigurationStaticModel, 
        GachaSpinStaticModel, BundleModel, ArenaStaticModel, QuestStaticModel, QuestGroupStaticModel>
    {
    }
}
