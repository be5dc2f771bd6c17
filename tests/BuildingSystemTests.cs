/*
 * Exercises the building system of a registered guest resolved from the "TestBuilding" container.
 * Each test follows the error code of every call and the user's gold as buildings are created,
 * built, finished, cancelled, boosted and collected. Engine.Run advances game time so build and
 * production timers move. Template ids such as "TOWER" and "TEST_MINE" decide which calls are
 * allowed.
 */
using UnityEngine.StandIn;
using Xunit;
using Zenject;
using zaltanix;
using zaltanix.buildings;
using zaltanix.corebase.user;

namespace Game.Tests
{
    public class BuildingSystemTests : PlayerTest
    {
        private readonly BuildingSystem _buildings;
        private readonly UserController _user;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts with its own guest,
        /// container and empty building list; Init runs before any test call.
        /// </summary>
        public BuildingSystemTests()
        {
            DiContainer container = RegisteredGuest("TestBuilding");
            _buildings = container.Resolve<BuildingSystem>();
            _user = container.Resolve<UserController>();
            _buildings.Init();
        }

        [Fact]
        public void BuildsOnlyByTheRulesOfTheirTemplate()
        {
            // An unknown template is refused before anything is built.
            Assert.Equal(ErrorCodes.BuildingsInvalidTemplate, _buildings.Create("castle", "CASTLE"));

            int gold = _user.GetResourceAmount("gold");
            Assert.Equal(ErrorCodes.BuildingsNone, _buildings.Create("tower", "TOWER"));
            // Creating the tower costs exactly 100 gold.
            Assert.Equal(gold - 100, _user.GetResourceAmount("gold"));
            // A second building with the same id is refused even from the same template.
            Assert.Equal(ErrorCodes.BuildingsAlreadyExists, _buildings.Create("tower", "TOWER"));
            // While the first build runs, finishing, building the next level and boosting are all
            // refused.
            Assert.Equal(ErrorCodes.BuildingsNotFinished, _buildings.FinishBuild("tower"));
            Assert.Equal(ErrorCodes.BuildingsIsBuilding, _buildings.Build("tower", 0));
            Assert.Equal(ErrorCodes.BuildingsIsBuilding, _buildings.BoostProduction("tower"));

            // After 2.5 seconds the tower's build time has passed, but it still has to be finished
            // explicitly.
            Engine.Run(2.5f);
            Assert.True(_buildings.CheckBuildCompletion("tower"));
            Assert.Equal(ErrorCodes.BuildingsNone, _buildings.FinishBuild("tower"));
            Assert.Equal(ErrorCodes.BuildingsNotBuilding, _buildings.FinishBuild("tower"));
            // Levels go in order: 1 is refused as invalid before 0 is built. After 0 and 1, level
            // 2 reports max level.
            Assert.Equal(ErrorCodes.BuildingsInvalidLevel, _buildings.Build("tower", 1));
            Assert.Equal(ErrorCodes.BuildingsNone, _buildings.Build("tower", 0));
            Assert.Equal(ErrorCodes.BuildingsNone, _buildings.FinishBuildInstantly("tower"));
            Assert.Equal(ErrorCodes.BuildingsNone, _buildings.BuildInstantly("tower", 1));
            Assert.Equal(ErrorCodes.BuildingsMaxLevel, _buildings.Build("tower", 2));
        }

        [Fact]
        public void CancellingTheFirstLevelRefundsAndRemovesTheBuilding()
        {
            int gold = _user.GetResourceAmount("gold");
            _buildings.Create("mine", "TEST_MINE");

            // Cancelling while the first level is still building refunds its full cost, as the
            // gold check below shows.
            Assert.Equal(ErrorCodes.BuildingsNone, _buildings.CancelBuild("mine"));

            Assert.Equal(gold, _user.GetResourceAmount("gold"));
            // The building is removed entirely, so a second cancel reports it as not found.
            Assert.Empty(_buildings.buildings);
            Assert.Equal(ErrorCodes.BuildingsNotFound, _buildings.CancelBuild("mine"));
        }

        [Fact]
        public void BoostedProductionDoublesAndStopsAtTheLevelsLimit()
        {
            _buildings.CreateInstantly("mine", "TEST_MINE");
            Engine.Run(3f);
            int collected = _buildings.CollectResources("mine");
            // Production is about one unit a second; frame timing leaves 2 or 3 after three
            // seconds.
            Assert.InRange(collected, 2, 3);

            Assert.Equal(ErrorCodes.BuildingsNone, _buildings.BoostProduction("mine"));
            // A running boost cannot be stacked.
            Assert.Equal(ErrorCodes.BuildingsAlreadyBoosted, _buildings.BoostProduction("mine"));
            Engine.Run(3f);
            // Boosted, the same three seconds give twice as much, 5 or 6.
            Assert.InRange(_buildings.CollectResources("mine"), 5, 6);

            Engine.Run(200f);
            // The amount stored stops at 100, however much longer production runs.
            Assert.Equal(100, _buildings.CollectResources("mine"));
        }

        [Fact]
        public void ACollectAfterTheBoostsEndGetsTheBoostedPartAndTheUnboostedRestAsTheServerDoes()
        {
            // The boost starts with production, so it covers part of the 30 seconds before the
            // first collect.
            _buildings.CreateInstantly("mine", "TEST_MINE", true);
            _buildings.BoostProduction("mine", true);
            Engine.Run(30f);
            _buildings.CollectResources("mine", true);
            Engine.Run(60f);
            int gold = _user.GetResourceAmount("gold");

            int collected = _buildings.CollectResources("mine", true);
            Engine.Run(1f);

            // The range allows for frame timing. The gold check must match the returned amount
            // exactly.
            Assert.InRange(collected, 85, 95);
            // Gold is only compared after another second has run, so a collect whose gold arrives
            // later is still counted.
            Assert.Equal(gold + collected, _user.GetResourceAmount("gold"));
        }
    }
}
