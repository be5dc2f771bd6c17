namespace Zaltanix.Frameworks.Statistics
{
    /// <summary>The player's statistics: counters that only go up, such as the zombies killed.</summary>
    public interface IStatisticsProvider
    {
        /// <summary>The statistic's count, or defaultValue when the player has none yet.</summary>
        int GetProgressValue(string id, int defaultValue);

        /// <summary>Adds to the statistic's count, starting it at 0 when the player has none; a negative amount is ignored.</summary>
        void AddProgress(string id, int amount);
    }
}
