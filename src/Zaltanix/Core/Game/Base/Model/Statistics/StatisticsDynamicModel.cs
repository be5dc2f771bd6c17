namespace Zaltanix.Core.Game.Base.Model.Statistics
{
    /// <summary>A statistic of the player: a counter, with a text value for statistics that are not counts.</summary>
    public class StatisticsDynamicModel
    {
        public string id;
        public int int_value;
        public string string_value;
    }
}
