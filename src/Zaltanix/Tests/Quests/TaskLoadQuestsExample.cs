/*
 * Builds one quest group holding one zombie-kill quest from literal static and dynamic models,
 * registers both in the quest warehouses, initializes the quest controllers and opens the quest
 * menu. All of this runs in DoStart, which the Task base class invokes, and the injected
 * warehouses, controllers and menu are the shared state it fills. The group is registered first,
 * then its quests, and references are resolved only after that, so the controllers start on a
 * linked set.
 */
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.taskmanager;
using Zenject;

namespace Zaltanix.Tests.Quests
{
    public class TaskLoadQuestsExample : Task
    {
        [Inject]
        QuestController _questController;
        [Inject]
        QuestsGroupController _questsGroupController;
        [Inject]
        protected QuestsSystem questsSystem;
        [Inject]
        protected QuestsMenu questsMenu;
        [Inject]
        protected IWarehouse<Quest> questsWarehouse;
        [Inject]
        protected IWarehouse<QuestGroup> questsGroupWarehouse;

        protected override void DoStart()
        {
            // Goal arrays are parallel by index: goal 0 checks the KILLED_ZOMBIES statistic in the
            // GLOBAL context and needs a value of 5, and the reward arrays pair gold with 100 the
            // same way.
            QuestStaticModel questStaticModel = new QuestStaticModel
            {
                id = "KILL_ZOMBIES_5",
                reward_resource = new[] {"gold"},
                reward_amount = new[] {100},
                goal_check = new[] {"CHECK_STATISTIC"},
                goal_context = new[] {"GLOBAL"},
                goal_parameter = new[] {"KILLED_ZOMBIES"},
                goal_value = new[] {5},
                resolved_at_server = false
            };

            QuestGroupStaticModel questGroupStaticModel = new QuestGroupStaticModel
            {
                id = "TEST_GROUP_01",
                start_date = 0,
                end_date = int.MaxValue,
                active_on_register = true,
                active_quests = 1,
                manager = "unknown",
                quests = new[] {"KILL_ZOMBIES_5"},
            };

            // Instance ids carry a suffix, so the quest instance "KILL_ZOMBIES_5-001" stays
            // distinct from its template "KILL_ZOMBIES_5".
            QuestGroupDynamicModel questGroupDynamicModel = new QuestGroupDynamicModel
            {
                id = "TEST_GROUP_01-001",
                template_id = "TEST_GROUP",
                start_date = 0,
                quests = new[] {"KILL_ZOMBIES_5-001"}
            };

            QuestGroup questGroup = new QuestGroup(questGroupStaticModel, questGroupDynamicModel);
            questsGroupWarehouse.Register(questGroup.Id, questGroup);

            // Walks the dynamic quest ids and the static quest ids by the same index, so both
            // arrays need the same length and order; here each holds one entry. Every quest is
            // built from the single questStaticModel above rather than from a lookup by template
            // id.
            for(int index = 0; index < questGroupDynamicModel.quests.Length; index++)
            {
                QuestDynamicModel questDynamicModel = new QuestDynamicModel
                {
                    id = questGroupDynamicModel.quests[index],
                    template_id = questGroupStaticModel.quests[index],
                    start_time = 0,
                    goal_start_amount = new[] {0}
                };
                Quest quest = new Quest(questStaticModel, questDynamicModel);
                questsWarehouse.Register(quest.Id, quest);
            }

            // Runs after the group and all of its quests are registered, so the group's quest ids
            // can be matched to registered Quest objects.
            questsGroupWarehouse.ResolveAllReferences();

            // The controllers are initialized only once the warehouses are filled and linked.
            _questController.Initialize();
            _questsGroupController.Initialize();

            // The menu opens last, after the data and controllers are ready.
            questsMenu.Show();
        }
    }
}
