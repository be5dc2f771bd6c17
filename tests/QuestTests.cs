/*
 * Covers quests from the completion check to server claims in a TestWebEngine scene.
 * LoadQuestsScene adds the quest warehouses, the Quest factory and QuestsSystem to that scene.
 * RegisterWithQuests must come after it: it registers the player and builds Quest and QuestGroup
 * objects from the player's dynamic data into the warehouses. Claim drives QuestsSystem and waits
 * for whichever callback answers. Quests complete when progress is added to the KILLED_ZOMBIES
 * statistic through IStatisticsProvider.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using UnityEngine.StandIn;
using Xunit;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Quests.Warehouses;
using Zaltanix.Frameworks.Statistics;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zenject;
using zaltanix;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.gachas;
using zaltanix.coreserver.calls.quests;
using zaltanix.coreserver.calls.user;

namespace Game.Tests
{
    public class QuestTests : PlayerTest
    {
        /// <summary>
        /// Set only by LoadQuestsScene; every helper resolves from it, so each test must call
        /// LoadQuestsScene first.
        /// </summary>
        private DiContainer _container;

        /// <summary>A scene of the template game with the quests framework bound, over the player's own models.</summary>
        private void LoadQuestsScene()
        {
            _container = Scenes.LoadTestScene("TestWebEngine");
            // AsSingle makes every Resolve within a test return the same warehouse, so objects
            // registered by RegisterWithQuests can be found later by Claim and the asserts.
            _container.Bind<IWarehouse<Quest>>().To<QuestsWarehouse>().AsSingle();
            _container.Bind<IWarehouse<QuestGroup>>().To<QuestsGroupsWarehouse>().AsSingle();
            _container.BindFactory<QuestStaticModel, QuestDynamicModel, Quest, Quest.Factory>();
            _container.Bind<QuestsSystem>().AsSingle();
        }

        /// <summary>Registers, then fills the quest warehouses from the player's data, as the game's warehouse task does.</summary>
        private void RegisterWithQuests()
        {
            Send(_container.Resolve<CallUserRegister>(), out bool registered);
            Assert.True(registered);
            IGameStaticModel statics = _container.Resolve<IGameStaticModel>();
            IGameDynamicModel player = _container.Resolve<IGameDynamicModel>("localplayer");
            IWarehouse<Quest> quests = _container.Resolve<IWarehouse<Quest>>();
            IWarehouse<QuestGroup> groups = _container.Resolve<IWarehouse<QuestGroup>>();
            // Each Quest pairs the static template named by the record's template_id with the
            // player's own record.
            foreach (string id in player.Quests)
            {
                quests.Register(id, new Quest(statics.GetQuest(player.GetQuest(id).template_id), player.GetQuest(id)));
            }
            foreach (string id in player.QuestsGroups)
            {
                groups.Register(id, new QuestGroup(statics.GetQuestGroup(player.GetQuestGroup(id).template_id), player.GetQuestGroup(id)));
            }
            // Called once both warehouses are filled, so the references held by groups can be
            // found.
            groups.ResolveAllReferences();
        }

        /// <summary>
        /// Returns the call that QuestsSystem passes to either callback; claimed is true only when
        /// the success callback ran. Both ids are looked up in the warehouses, so
        /// RegisterWithQuests must have run first.
        /// </summary>
        private CallQuestsClaim Claim(string groupId, string questId, out bool claimed)
        {
            QuestGroup group = _container.Resolve<IWarehouse<QuestGroup>>().Find(groupId);
            CallQuestsClaim answered = null;
            bool ok = false;
            _container.Resolve<QuestsSystem>().Claim(group, group.Quests[questId], call => { ok = true; answered = call; }, call => answered = call);
            RunUntil(() => answered != null);
            claimed = ok;
            return answered;
        }

        [Fact]
        public void QuestCompletesWhenItsStatisticReachesTheGoalCountedFromItsStart()
        {
            LoadQuestsScene();
            IStatisticsProvider statistics = _container.Resolve<IStatisticsProvider>();
            // Three kills happen before the quest exists; goal_start_amount 3 records that
            // baseline, so progress is counted from it.
            statistics.AddProgress("KILLED_ZOMBIES", 3);
            Quest quest = new Quest(
                new QuestStaticModel { id = "KILL_5", goal_check = new[] { "CHECK_STATISTIC" }, goal_context = new[] { "GLOBAL" }, goal_parameter = new[] { "KILLED_ZOMBIES" }, goal_value = new[] { 5 } },
                new QuestDynamicModel { id = "KILL_5-1", template_id = "KILL_5", goal_start_amount = new[] { 3 } });
            List<bool> told = new List<bool>();
            quest.Data.SubscribeToCompletion(told.Add);
            QuestsSystem quests = _container.Resolve<QuestsSystem>();

            // The total is now 7, which is 4 past the start of 3 and still short of the goal of 5.
            statistics.AddProgress("KILLED_ZOMBIES", 4);
            Assert.False(quests.CheckQuestCompletion(quest));
            // The total is now 8, which is 5 past the start. The goal is met, and the completion
            // subscriber is told true once.
            statistics.AddProgress("KILLED_ZOMBIES", 1);

            Assert.True(quests.CheckQuestCompletion(quest));
            Assert.True(quest.IsCompleted);
            Assert.Equal(new[] { true }, told);
        }

        [Fact]
        public void ClaimingACompletedQuestGivesItsRewardAndTheGroupsNextQuest()
        {
            LoadQuestsScene();
            RegisterWithQuests();
            UserController user = _container.Resolve<UserController>();
            int gold = user.GetResourceAmount("gold");
            // Five kills complete KILL_ZOMBIES_5-001 in the registered player's group.
            _container.Resolve<IStatisticsProvider>().AddProgress("KILLED_ZOMBIES", 5);

            Claim("TEST_GROUP_01-001", "KILL_ZOMBIES_5-001", out bool claimed);

            Assert.True(claimed);
            Assert.Equal(gold + 100, user.GetResourceAmount("gold"));
            Assert.True(_container.Resolve<IWarehouse<Quest>>().Find("KILL_ZOMBIES_5-001").IsClaimed);
            // After the claim, the group holds a single quest, KILL_ZOMBIES_10, which is not yet
            // complete.
            Quest next = _container.Resolve<IWarehouse<QuestGroup>>().Find("TEST_GROUP_01-001").Quests.Values.Single();
            Assert.Equal("KILL_ZOMBIES_10", next.DefinitionKey);
            Assert.False(next.IsCompleted);
        }

        [Fact]
        public void AGachaRewardIsAnnouncedBeforeTheClaimSucceeds()
        {
            LoadQuestsScene();
            RegisterWithQuests();
            IStatisticsProvider statistics = _container.Resolve<IStatisticsProvider>();
            statistics.AddProgress("KILLED_ZOMBIES", 5);
            // The first claim only moves the group on to its next quest.
            Claim("TEST_GROUP_01-001", "KILL_ZOMBIES_5-001", out _);
            string next = _container.Resolve<IWarehouse<QuestGroup>>().Find("TEST_GROUP_01-001").Quests.Keys.Single();
            List<string> heard = new List<string>();
            // Subscribed after the first claim, so only the second claim's prizes are recorded,
            // each as json and value.
            _container.Resolve<IMessageBusGlobalSubscriber>().Subscribe<EventGachaCallSuccessful>(e =>
                heard.AddRange(((EventGachaCallSuccessful)e).prizes.Select(p => p.json + " " + p.value)));
            // Five more kills complete the next quest, as the success entry at the end confirms.
            statistics.AddProgress("KILLED_ZOMBIES", 5);

            CallQuestsClaim call = null;
            QuestGroup group = _container.Resolve<IWarehouse<QuestGroup>>().Find("TEST_GROUP_01-001");
            _container.Resolve<QuestsSystem>().Claim(group, group.Quests[next], reply =>
            {
                call = reply;
                heard.Add("success");
            }, reply => call = reply);
            RunUntil(() => call != null);

            // The prize entry sits before "success", which shows the gacha event fires before the
            // success callback.
            Assert.Equal(new[] { "gems 5", "success" }, heard);
            Assert.Equal("gems", call.questGachaReward.gacha[0].json);
        }

        [Fact]
        public void AQuestNotCompletedIsRefusedWithoutACall()
        {
            LoadQuestsScene();
            RegisterWithQuests();
            // Four kills leave the quest one short. QuestsSystem refuses before sending anything:
            // the failure callback gets a call carrying QuestNotCompleted, and the quest stays
            // unclaimed.
            _container.Resolve<IStatisticsProvider>().AddProgress("KILLED_ZOMBIES", 4);

            CallQuestsClaim call = Claim("TEST_GROUP_01-001", "KILL_ZOMBIES_5-001", out bool claimed);

            Assert.False(claimed);
            Assert.Equal(ErrorCodes.QuestNotCompleted, call.errorCode);
            Assert.False(_container.Resolve<IWarehouse<Quest>>().Find("KILL_ZOMBIES_5-001").IsClaimed);
        }

        [Fact]
        public void TheServerRefusesAQuestItResolvesBeforeItIsCompleted()
        {
            LoadQuestsScene();
            RegisterWithQuests();
            UserController user = _container.Resolve<UserController>();
            int gems = user.GetResourceAmount("gems");
            // The first daily quest can be claimed at once and adds 10 gems; the group then lists
            // one new quest.
            Claim("TEST_DAILY-001", "DAILY_1-001", out bool claimed);
            Assert.True(claimed);
            IGameDynamicModel player = _container.Resolve<IGameDynamicModel>("localplayer");
            string second = player.GetQuestGroup("TEST_DAILY-001").quests.Single();

            // The second claim is sent straight to the server, skipping QuestsSystem's own check,
            // so the refusal comes from the server.
            CallQuestsClaim call = _container.Resolve<CallQuestsClaim>();
            call.questGroup = "TEST_DAILY-001";
            call.quest = second;
            Send(call, out bool secondClaimed);

            Assert.False(secondClaimed);
            Assert.Equal(ErrorCodes.QuestNotCompleted, call.errorCode);
            // Only the first claim's 10 gems were added.
            Assert.Equal(gems + 10, user.GetResourceAmount("gems"));
        }

        [Fact]
        public void QuestsMenuShowsEachGroupWithItsQuestsWhichFollowTheirStatistic()
        {
            // Runs the QuestsMenu scene for one second of engine time, then writes the screen into
            // a string with the show command.
            Scenes.Start("QuestsMenu");
            Engine.Run(1f);
            StringWriter screen = new StringWriter();

            Commands.Execute("show", screen);

            // Lines are trimmed so the titles match whatever their indentation. The group title
            // must appear, and its quest's title must come after it.
            string[] lines = screen.ToString().Split('\n').Select(l => l.Trim()).ToArray();
            int group = System.Array.IndexOf(lines, "Title: text \"TEST_GROUP_01-001\"");
            int quest = System.Array.IndexOf(lines, "Title: text \"KILL_ZOMBIES_5-001\"");
            Assert.True(group >= 0 && quest > group, screen.ToString());
            Assert.Contains("Progress0: text \"0/5\"", lines);

            // The quest is found in the running scene's own container; five kills then pass its
            // completion check.
            DiContainer scene = UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
            scene.Resolve<IStatisticsProvider>().AddProgress("KILLED_ZOMBIES", 5);
            Assert.True(scene.Resolve<QuestsSystem>().CheckQuestCompletion(scene.Resolve<IWarehouse<Quest>>().Find("KILL_ZOMBIES_5-001")));
        }
    }
}
