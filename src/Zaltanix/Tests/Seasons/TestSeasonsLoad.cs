/*
 * Integration test that registers a new user through the server register call and, on success,
 * rebuilds the season and season-reward warehouses from the custom static model before passing.
 * The outcome depends only on whether the register call reports success or failure; warehouse
 * contents are not asserted.
 */
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.System;
using Zaltanix.Core.Game.Base.Warehouses;
using static IntegrationTest;
using Zenject;

namespace Zaltanix.Tests.Seasons
{
    [DynamicTest("TestSeasons")]
    public class TestSeasonsLoad : Test
    {
        [Inject]
        private SeasonSystem _seasonSystem;

        [Inject]
        private IWarehouse<ISeason> _seasonsWarehouse;
        [Inject]
        private IWarehouse<ISeasonReward> _seasonRewardsWarehouse;

        [Inject]
        private CallUserRegister.Factory _registerCallFactory;
        
        [Inject]
        private CustomGameStaticModel _gameStaticModel;
        
        [Inject]
        private SeasonFactory _seasonFactory;
        [Inject]
        private SeasonRewardFactory _seasonRewardFactory;

        protected override void SetupData()
        {
            base.SetupData();
        }

        /// <summary>
        /// Pass or Fail is reached only from a callback, once the call completes.
        /// </summary>
        protected override void DoTest()
        {
            Register
            (
                onSuccess: () =>
                {
                    RefreshWarehouses();
                    Pass();
                },
                onFailure: () =>
                {
                    Fail();
                }
            );
        }

        /// <summary>
        /// Wraps the register call so callers deal only in plain actions; the reply object is
        /// dropped.
        /// </summary>
        private void Register(System.Action onSuccess, System.Action onFailure)
        {
            CallUserRegister register = _registerCallFactory.Create();
            register.Call
            (
                success: (CallBase reply) => { onSuccess(); },
                failure: (CallBase reply) => { onFailure(); }
            );
        }

        /// <summary>
        /// Rewards are rebuilt first, and ResolveAllReferences on the season warehouse runs only
        /// after both warehouses are filled. Clearing first removes entries from an earlier refresh
        /// so no id is registered twice.
        /// </summary>
        private void RefreshWarehouses()
        {
            _seasonRewardsWarehouse.Clear();
            foreach(string seasonRewardId in _gameStaticModel.SeasonRewards)
            {
                SeasonRewardStaticModel seasonRewardData = _gameStaticModel.GetSeasonReward(seasonRewardId);
                // A null result means the id has no entry, and that id is skipped.
                if(seasonRewardData == null)
                {
                    continue;
                }

                // Each Create returns a new object, which is then tied to its static data and
                // registered under its id.
                ISeasonReward seasonReward = _seasonRewardFactory.Create();
                seasonReward.AssociateWith(seasonRewardData);
                _seasonRewardsWarehouse.Register(seasonRewardId, seasonReward);
            }

            _seasonsWarehouse.Clear();

            foreach(string seasonId in _gameStaticModel.Seasons)
            {
                CustomSeasonStaticModel seasonData = _gameStaticModel.GetSeason(seasonId);
                if(seasonData == null)
                {
                    continue;
                }

                ISeason season = _seasonFactory.Create();
                season.AssociateWith(seasonData);
                _seasonsWarehouse.Register(seasonId, season);
            }

            _seasonsWarehouse.ResolveAllReferences();
        }
    }
}
