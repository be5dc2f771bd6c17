/*
 * Three integration tests of the statistics provider. Each one seeds a KILLED_ZOMBIES statistic at
 * 0 in the local player's dynamic model during SetupData, then checks GetProgressValue after
 * AddProgress calls. The basic test adds 1 and expects 1, the complex test adds 5 and then 1 and
 * expects 5 and then 6, and the negative test adds 5 and then -5 and expects the value to stay at
 * 5. Each failing assertion reports the expected and received values.
 */
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Model.Statistics;
using Zaltanix.Frameworks.Statistics;
using static IntegrationTest;
using Zenject;

namespace Zaltanix.Test.Statistics
{
    [DynamicTest("TestStatistics")]
    public class TestBasicStatistic : Tests.Test
    {
        [Inject(Id = "localplayer")]
        private IGameDynamicModel _gameDynamicModel;
        [Inject]
        private IStatisticsProvider _statisticsProvider;
        [Inject]
        private Statistic.Factory _statisticsFactory;

        /// <summary>
        /// Seeds the statistic at 0, which the first assertion in DoTest expects.
        /// </summary>
        protected override void SetupData()
        {
            StatisticsDynamicModel killsZombies = new StatisticsDynamicModel
            {
                id = "KILLED_ZOMBIES",
                int_value = 0,
                string_value = string.Empty
            };
            _gameDynamicModel.SetStatistic(killsZombies.id, killsZombies);
        }

        protected override void DoTest()
        {
            // Reads the value before any change to confirm that the provider sees the seeded 0.
            int progress = _statisticsProvider.GetProgressValue("KILLED_ZOMBIES", 0);
            Assert(progress == 0, "Expected 0, received " + progress);

            // One kill adds 1, so the value goes from 0 to 1.
            KillZombie();
            progress = _statisticsProvider.GetProgressValue("KILLED_ZOMBIES", 0);
            Assert(progress == 1, "Expected 1, received " + progress);

            Pass();
        }

        protected void KillZombie()
        {
            _statisticsProvider.AddProgress("KILLED_ZOMBIES", 1);
        }

        protected override void CleanData()
        {
        }
    }

    /// <summary>
    /// Same setup as the basic test; checks that several adds accumulate.
    /// </summary>
    [DynamicTest("TestStatistics")]
    public class TestComplexStatistic : Tests.Test
    {
        [Inject(Id = "localplayer")]
        private IGameDynamicModel _gameDynamicModel;
        [Inject]
        private IStatisticsProvider _statisticsProvider;
        [Inject]
        private Statistic.Factory _statisticsFactory;

        protected override void SetupData()
        {
            StatisticsDynamicModel killsZombies = new StatisticsDynamicModel
            {
                id = "KILLED_ZOMBIES",
                int_value = 0,
                string_value = string.Empty
            };
            _gameDynamicModel.SetStatistic(killsZombies.id, killsZombies);
        }

        protected override void DoTest()
        {
            int progress = _statisticsProvider.GetProgressValue("KILLED_ZOMBIES", 0);
            Assert(progress == 0, "Expected 0, received " + progress);

            // Adds are cumulative: 0 + 5 = 5, then 5 + 1 = 6.
            _statisticsProvider.AddProgress("KILLED_ZOMBIES", 5);
            progress = _statisticsProvider.GetProgressValue("KILLED_ZOMBIES", 0);
            Assert(progress == 5, "Expected 5, received " + progress);

            _statisticsProvider.AddProgress("KILLED_ZOMBIES", 1);
            progress = _statisticsProvider.GetProgressValue("KILLED_ZOMBIES", 0);
            Assert(progress == 6, "Expected 6, received " + progress);

            Pass();
        }

        protected override void CleanData()
        {
        }
    }

    /// <summary>
    /// Same setup as the basic test; checks how a negative add is handled.
    /// </summary>
    [DynamicTest("TestStatistics")]
    public class TestNegativeStatistic : Tests.Test
    {
        [Inject(Id = "localplayer")]
        private IGameDynamicModel _gameDynamicModel;
        [Inject]
        private IStatisticsProvider _statisticsProvider;
        [Inject]
        private Statistic.Factory _statisticsFactory;

        protected override void SetupData()
        {
            StatisticsDynamicModel killsZombies = new StatisticsDynamicModel
            {
                id = "KILLED_ZOMBIES",
                int_value = 0,
                string_value = string.Empty
            };
            _gameDynamicModel.SetStatistic(killsZombies.id, killsZombies);
        }

        protected override void DoTest()
        {
            int progress = _statisticsProvider.GetProgressValue("KILLED_ZOMBIES", 0);
            Assert(progress == 0, "Expected 0, received " + progress);

            _statisticsProvider.AddProgress("KILLED_ZOMBIES", 5);
            progress = _statisticsProvider.GetProgressValue("KILLED_ZOMBIES", 0);
            Assert(progress == 5, "Expected 5, received " + progress);

            // The assertion expects a negative amount to leave the value unchanged: after +5 and
            // then -5 it still wants 5, not 0.
            _statisticsProvider.AddProgress("KILLED_ZOMBIES", -5);
            progress = _statisticsProvider.GetProgressValue("KILLED_ZOMBIES", 0);
            Assert(progress == 5, "Expected 5, received " + progress);

            Pass();
        }

        protected override void CleanData()
        {
        }
    }
}
