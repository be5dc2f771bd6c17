using Zaltanix.Core.Game.Base.Model.Statistics;
using Zenject;

namespace Zaltanix.Frameworks.Statistics
{
    /// <summary>A statistic of the player, over its entry in the player's data.</summary>
    public class Statistic
    {
        public Statistic(StatisticsDynamicModel data)
        {
            Data = data;
        }

        public StatisticsDynamicModel Data { get; }

        public string Id => Data.id;

        public int Value => Data.int_value;

        public string Text => Data.string_value;

        /// <summary>Counts up; the count never goes down.</summary>
        public void Add(int amount)
        {
            if (amount > 0)
            {
                Data.int_value += amount;
            }
        }

        public class Factory : PlaceholderFactory<StatisticsDynamicModel, Statistic>
        {
        }
    }
}
