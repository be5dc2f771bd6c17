/*
 * Integration test checking that a quest's goal progress follows a game statistic. SetupData
 * stores static quest and group templates in the game static model, then creates matching dynamic
 * instances and a KILLED_ZOMBIES statistic at 0 in the local player's dynamic model, then builds
 * Quest and QuestGroup objects from those models into the warehouses before initializing the
 * controllers. The three setup steps must run in this order, since each reads what the previous
 * one stored. DoTest raises the statistic one kill at a time and checks the progress and
 * completion the quest system reports.
 */
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Statistics;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Statistics;
using static IntegrationTest;
using Zenject;

namespace Zaltanix.Tests.Quests
{
    [DynamicTest("TestQuests")]
    public class TestLoadQuests : Test
    {
        [Inject]
        private QuestsSystem _questsSystem;
        [Inject]
        private QuestsMenu _questsMenu;
        [Inject]
        private IWarehouse<Quest> _questsWarehouse;
        [Inject]
        private IWarehouse<QuestGroup> _questsGroupWarehouse;
        [Inject]
        private QuestController _questController;
        [Inject]
        private QuestsGroupController _questsGroupController;
        [Inject]
        private IStatisticsProvider _statisticsSystem;

        [Inject]
        private IGameStaticModel _gameStaticModel;
        [Inject(Id = "localplayer")]
        private IGameDynamicModel _gameDynamicModel;

        /// <summary>
        /// Statics come first because InitializeDynamics reads the group template back, and
        /// warehouses last because they pair each dynamic model with its template.
        /// </summary>
        protected override void SetupData()
        {
            InitializeStatics();
            InitializeDynamics();
            InitializeWarehouses();

            _questController.Initialize();
            _questsGroupController.Initialize();
        }

        private void InitializeStatics()
        {
            // Index 0 of each goal array describes the only goal, which DoTest reads through index
            // 0: the KILLED_ZOMBIES statistic must reach 5.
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
            // Stored under its id so that dynamic quests can find it through their template_id.
            _gameStaticModel.SetQuest(questStaticModel.id, questStaticModel);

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
            _gameStaticModel.SetQuestGroup(questGroupStaticModel.id, questGroupStaticModel);
        }

        private void InitializeDynamics()
        {
            // template_id must equal the static group's id, because the lookup below and
            // InitializeWarehouses both find the template by it.
            QuestGroupDynamicModel questGroupDynamicModel = new QuestGroupDynamicModel
            {
                id = "TEST_GROUP_01-001",
                template_id = "TEST_GROUP_01",
                start_date = 0,
                quests = new[] {"KILL_ZOMBIES_5-001"}
            };
            _gameDynamicModel.SetQuestsGroup(questGroupDynamicModel.id, questGroupDynamicModel);
            QuestGroupStaticModel questGroupStaticModel = _gameStaticModel.GetQuestGroup(questGroupDynamicModel.template_id);

            // Pairs dynamic and static quest ids by position, so "KILL_ZOMBIES_5-001" gets the
            // template "KILL_ZOMBIES_5"; both arrays must have the same length.
            for(int i = 0; i < questGroupDynamicModel.quests.Length; i++)
            {
                // The start amount of 0 matches the statistic's starting value set below.
                QuestDynamicModel questDynamicModel = new QuestDynamicModel
                {
                    id = questGroupDynamicModel.quests[i],
                    template_id = questGroupStaticModel.quests[i],
                    start_time = 0,
                    goal_start_amount = new[] {0}
                };
                _gameDynamicModel.SetQuest(questDynamicModel.id, questDynamicModel);
            }

            // The statistic starts at 0 so that the first assertion in DoTest holds.
            StatisticsDynamicModel killsZombies = new StatisticsDynamicModel
            {
                id = "KILLED_ZOMBIES",
                int_value = 0,
                string_value = string.Empty
            };
            _gameDynamicModel.SetStatistic(killsZombies.id, killsZombies);
        }

        private void InitializeWarehouses()
        {
            // Each quest is keyed by its dynamic id, which is the id DoTest passes to Find.
            foreach(string questDynamicModelId in _gameDynamicModel.Quests)
            {
                QuestDynamicModel questDynamicModel = _gameDynamicModel.GetQuest(questDynamicModelId);
                QuestStaticModel questStaticModel = _gameStaticModel.GetQuest(questDynamicModel.template_id);
                Quest quest = new Quest(questStaticModel, questDynamicModel);
                _questsWarehouse.Register(questDynamicModelId, quest);
            }

            // Groups are keyed by their dynamic id in the same way, with the static template found
            // through template_id.
            foreach(string questGroupDynamicModelId in _gameDynamicModel.QuestsGroups)
            {
                QuestGroupDynamicModel questGroupDynamicModel = _gameDynamicModel.GetQuestGroup(questGroupDynamicModelId);
                QuestGroupStaticModel questGroupStaticModel = _gameStaticModel.GetQuestGroup(questGroupDynamicModel.template_id);
                QuestGroup questGroup = new QuestGroup(questGroupStaticModel, questGroupDynamicModel);
                _questsGroupWarehouse.Register(questGroupDynamicModelId, questGroup);
            }

            // Resolved only after every quest is registered, so the group's quest ids can be
            // found.
            _questsGroupWarehouse.ResolveAllReferences();
        }

        private void KillZombie()
        {
            _statisticsSystem.AddProgress("KILLED_ZOMBIES", 1);
        }

        /// <summary>
        /// Trace: progress is 0 before any kill, 1 after one kill while completion is still false,
        /// and 5 after four more kills, which matches goal_value 5 and makes completion true. Each
        /// progress query passes goal 0's check type, context, parameter and initial value.
        /// </summary>
        protected override void DoTest()
        {
            Assert(_statisticsSystem.GetProgressValue("KILLED_ZOMBIES", 0) == 0);
            Quest quest = _questsWarehouse.Find("KILL_ZOMBIES_5-001");
            int progress = 0;
            Assert(quest != null);
            progress = _questsSystem.GetCurrentProgress(quest.GetCheckType(0), quest.GetContext(0), quest.GetParameter(0), quest.GetInitialValue(0));
            Assert(progress == 0);
            KillZombie();
            progress = _questsSystem.GetCurrentProgress(quest.GetCheckType(0), quest.GetContext(0), quest.GetParameter(0), quest.GetInitialValue(0));
            Assert(progress == 1);
            Assert(!_questsSystem.CheckQuestCompletion(quest));
            KillZombie();
            KillZombie();
            KillZombie();
            KillZombie();
            progress = _questsSystem.GetCurrentProgress(quest.GetCheckType(0), quest.GetContext(0), quest.GetParameter(0), quest.GetInitialValue(0));
            Assert(progress == 5);
            Assert(_questsSystem.CheckQuestCompletion(quest));
            Pass();
        }

        /// <summary>
        /// Nothing is undone, so the models and warehouses stay as SetupData filled them.
        /// </summary>
        protected override void CleanData()
        {
        }
    }
}
