namespace Zaltanix.Core.Game.Base.Model.Statistics
{
    /// <summary>A statistic of the player.</summary>
    public class StatisticsDynamicModel
    {
        public string id;
    }
}
