/*
 * Declares the read and write surface over a player's data: key views per section, lookups by id
 * or by template id, and setters and removers for the sections that game code changes locally.
 */
using System.Collections.Generic;
using zaltanix.buildings;
using zaltanix.core.model.character;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Model.Statistics;

namespace zaltanix.corebase
{
    /// <summary>A player's data, as the server sends it. The getters give null for an unknown id.</summary>
    public interface IGameDynamicModel
    {
        IEnumerable<string> Players { get; }

        PlayerDynamicModel GetPlayer(string id);

        IEnumerable<string> Characters { get; }

        CharacterDynamicModel GetCharacter(string id);

        /// <summary>
        /// Looks up the character named as the main one. Gives null when none is named or that
        /// character is absent.
        /// </summary>
        CharacterDynamicModel GetMainCharacter();

        IEnumerable<string> Items { get; }

        ItemDynamicModel GetItem(string id);

        /// <summary>
        /// Implementations may require the model's concrete type; GameDynamicModel casts and throws
        /// on a mismatch.
        /// </summary>
        void SetItem(string id, ItemDynamicModel model);

        void RemoveItem(string id);

        IEnumerable<string> Buildings { get; }

        BuildingDynamicModel GetBuilding(string id);

        void SetBuilding(string id, BuildingDynamicModel model);

        void RemoveBuilding(string id);

        IEnumerable<string> Inventories { get; }

        InventoryDynamicModel GetInventory(string id);

        /// <summary>
        /// Matches on the entry's template id rather than its key. With several matches, one of
        /// them is returned.
        /// </summary>
        InventoryDynamicModel GetInventoryByTemplateId(string templateId);

        /// <summary>
        /// Progress has no key view and is reached only by template id.
        /// </summary>
        ProgressDynamicModel GetProgressByTemplateId(string templateId);

        IEnumerable<string> Quests { get; }

        QuestDynamicModel GetQuest(string id);

        void SetQuest(string id, QuestDynamicModel model);

        IEnumerable<string> QuestsGroups { get; }

        QuestGroupDynamicModel GetQuestGroup(string id);

        void SetQuestsGroup(string id, QuestGroupDynamicModel model);

        /// <summary>
        /// Statistics likewise have no key view, only lookups and sets by id.
        /// </summary>
        StatisticsDynamicModel GetStatistic(string id);

        void SetStatistic(string id, StatisticsDynamicModel model);

        IEnumerable<string> InBox { get; }

        InBoxModel GetInBoxMessage(string id);

        IEnumerable<string> Sales { get; }

        SaleDynamicModel GetSale(string id);

        IEnumerable<string> IncrementalSales { get; }

        IncrementalSaleDynamicModel GetIncrementalSale(string id);

        IEnumerable<string> PlayerChests { get; }

        ChestDynamicModel GetPlayerChest(string id);

        IEnumerable<string> FreeChests { get; }

        ChestDynamicModel GetFreeChest(string id);
    }
}
