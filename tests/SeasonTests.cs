/*
 * Checks that seasons link to their rewards through the warehouses. One test uses the TestSeasons
 * scene's custom static model; the other uses the project-wide container. Rewards are always
 * registered before seasons, and references are resolved last, so each season can find its rewards
 * by id.
 */
using Xunit;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.System;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Tests.Seasons;
using Zenject;

namespace Game.Tests
{
    public class SeasonTests : SceneTest
    {
        public SeasonTests() : base("TestSeasons")
        {
        }

        [Fact]
        public void SeasonsLoadIntoTheScenesStaticModelAndLinkToTheirRewards()
        {
            // Registration fills the scene's static model that the loops below read from.
            Register();
            CustomGameStaticModel data = container.Resolve<CustomGameStaticModel>();
            IWarehouse<ISeasonReward> rewards = container.Resolve<IWarehouse<ISeasonReward>>();
            IWarehouse<ISeason> seasons = container.Resolve<IWarehouse<ISeason>>();
            // Every reward is created and registered before any season, so ResolveAllReferences
            // can find them all.
            foreach (string id in data.SeasonRewards)
            {
                ISeasonReward reward = container.Resolve<SeasonRewardFactory>().Create();
                reward.AssociateWith(data.GetSeasonReward(id));
                rewards.Register(id, reward);
            }
            foreach (string id in data.Seasons)
            {
                ISeason season = container.Resolve<SeasonFactory>().Create();
                season.AssociateWith(data.GetSeason(id));
                seasons.Register(id, season);
            }
            seasons.ResolveAllReferences();

            // SeasonSystem reports SEASON_1 as current, and its one reward is the same object held
            // in the rewards warehouse.
            ISeason current = container.Resolve<SeasonSystem>().CurrentSeason;

            Assert.Equal("SEASON_1", current.Id);
            Assert.Same(rewards.Find("SEASON_1_REWARD_1"), Assert.Single(current.Rewards));
        }
    
        [Fact]
        public void SeasonOfTheTemplateProjectLinksOnlyTheRewardsItsWarehouseHolds()
        {
            DiContainer project = ProjectContext.Instance.Container;
            ISeasonReward reward = project.Resolve<SeasonRewardFactory>().Create();
            reward.AssociateWith(new SeasonRewardStaticModel { id = "CHEST" });
            project.Resolve<IWarehouse<ISeasonReward>>().Register(reward.Id, reward);
            ISeason season = project.Resolve<SeasonFactory>().Create();
            // The season names one registered reward and one id with nothing behind it. After
            // ResolvePending, only CHEST is linked.
            season.AssociateWith(new SeasonStaticModel { id = "WINTER", rewards = new[] { "CHEST", "NO_SUCH_REWARD" } });
            project.Resolve<IWarehouse<ISeason>>().Register(season.Id, season);

            project.Resolve<IWarehouse<ISeason>>().ResolvePending();

            Assert.Same(reward, Assert.Single(season.Rewards));
        }
    }
}
