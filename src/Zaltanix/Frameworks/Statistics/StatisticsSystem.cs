using UnityEngine;
using Zaltanix.Core.Game.Base.Model.Statistics;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase;
using Zenject;

namespace Zaltanix.Frameworks.Statistics
{
    /// <summary>
    /// Keeps the statistics in the local player's data, and a Statistic for each in the statistics
    /// warehouse; a statistic the player has no entry for is added to the data on its first progress.
    /// </summary>
    public class StatisticsSystem : IStatisticsProvider
    {
        [Inject(Id = "localplayer")] private IGameDynamicModel _gameDynamicModel;
        [Inject] private IWarehouse<Statistic> _statisticsWarehouse;
        [Inject] private Statistic.Factory _statisticFactory;

        public int GetProgressValue(string id, int defaultValue)
        {
            Statistic statistic = Find(id);
            return statistic == null ? defaultValue : statistic.Value;
        }

        public void AddProgress(string id, int amount)
        {
            if (amount < 0)
            {
                Debug.LogWarning("Statistic " + id + ": the negative progress " + amount + " is ignored");
                return;
            }
            Statistic statistic = Find(id);
            if (statistic == null)
            {
                StatisticsDynamicModel data = new StatisticsDynamicModel { id = id, int_value = 0, string_value = string.Empty };
                _gameDynamicModel.SetStatistic(id, data);
                statistic = Find(id);
            }
            statistic.Add(amount);
        }

        /// <summary>The statistic over the player's current entry; a new Statistic when the data holds a new entry for it.</summary>
        private Statistic Find(string id)
        {
            StatisticsDynamicModel data = _gameDynamicModel.GetStatistic(id);
            Statistic statistic = _statisticsWarehouse.Find(id);
            if (data == null)
            {
                return statistic;
            }
            if (statistic == null || statistic.Data != data)
            {
                statistic = _statisticFactory.Create(data);
                _statisticsWarehouse.Register(id, statistic);
            }
            return statistic;
        }
    }
}
