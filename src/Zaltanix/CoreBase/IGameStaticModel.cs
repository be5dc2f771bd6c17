using System.Collections.Generic;
using zaltanix.buildings;
using zaltanix.core.model.character;
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Game.Base.Model.Quests;

namespace zaltanix.corebase
{
    /// <summary>The game's static data, as the server sends it.</summary>
    public interface IGameStaticModel
    {
        /// <summary>The id of the local user, kept on the device; "" when there is none.</summary>
        string LocalUserId { get; set; }

        IEnumerable<string> InApps { get; }

        InAppStaticModel GetInApp(string id);

        IEnumerable<string> InGames { get; }

        InGameStaticModel GetInGame(string id);

        IEnumerable<string> Resources { get; }

        zaltanix.resources.ResourceStaticModel GetResource(string id);

        CharacterStaticModel GetCharacter(string id);

        ItemStaticModel GetItem(string id);

        IEnumerable<string> Buildings { get; }

        BuildingStaticModel GetBuilding(string id);

        InventoryStaticModel GetInventory(string id);

        ConfigurationStaticModel GetConfiguration();

        IEnumerable<string> Bundles { get; }

        BundleModel GetBundleModel(string id);

        IEnumerable<string> Arenas { get; }

        ArenaStaticModel GetArena(string id);

        QuestStaticModel GetQuest(string id);

        void SetQuest(string id, QuestStaticModel model);

        QuestGroupStaticModel GetQuestGroup(string id);

        void SetQuestGroup(string id, QuestGroupStaticModel model);

        /// <summary>The chest template with the id, or null.</summary>
        ChestStaticModel GetChest(string templateId);

        /// <summary>Records the crc of a section, as the server compares it to send only the changed ones.</summary>
        void SetCrc(string section, string crc);

        /// <summary>The crc of each section held, as the login sends them.</summary>
        Dictionary<string, string> GetCrcs();

        /// <summary>Empties every section and crc.</summary>
        void Clear();
    }
}
