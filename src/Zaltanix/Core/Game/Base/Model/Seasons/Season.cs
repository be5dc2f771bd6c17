/*
 * Wraps a season's static data, tells whether a time falls in its window, and turns the data's
 * reward ids into rewards from the injected warehouse. The warehouse must already hold those
 * rewards when ResolveReferences runs, and ResolveReferences must run after AssociateWith.
 */
using System.Collections.Generic;
using UnityEngine;
using Zaltanix.Core.Game.Base.Warehouses;
using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    /// <summary>A season; its rewards are the season rewards that its data names, found when its warehouse resolves it.</summary>
    public class Season : ISeason
    {
        [Inject] private IWarehouse<ISeasonReward> _rewardsWarehouse;

        private SeasonStaticModel _data;
        private readonly List<ISeasonReward> _rewards = new List<ISeasonReward>();

        public string Id => _data?.id;

        public SeasonStaticModel Data => _data;

        public IReadOnlyList<ISeasonReward> Rewards => _rewards;

        public bool IsRunningAt(int time)
        {
            // The window is half-open: with start 100 and end 200, time 199 is running and 200 is
            // not.
            return _data != null && _data.start_date <= time && time < _data.end_date;
        }

        public virtual void AssociateWith(SeasonStaticModel data)
        {
            _data = data;
        }

        public void ResolveReferences()
        {
            _rewards.Clear();
            // The list is rebuilt on each call. No data gives an empty list, and unknown ids are
            // skipped after a warning.
            foreach (string rewardId in _data?.rewards ?? new string[0])
            {
                ISeasonReward reward = _rewardsWarehouse.Find(rewardId);
                if (reward == null)
                {
                    Debug.LogWarning("[Seasons] season " + Id + " names an unknown reward " + rewardId);
                    continue;
                }
                _rewards.Add(reward);
            }
        }
    }
}
