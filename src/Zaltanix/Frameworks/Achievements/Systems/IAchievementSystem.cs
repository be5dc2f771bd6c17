namespace Zaltanix.Frameworks.Achievements.Systems
{
    /// <summary>The player's achievements, by the game's achievement ids.</summary>
    public interface IAchievementSystem
    {
        /// <summary>Counts steps towards an incremental achievement.</summary>
        void AddProgress(string id, int steps);

        bool IsUnlocked(string id);

        void Unlock(string id);
    }
}
