namespace Zaltanix.Frameworks.Achievements.Model
{
    /// <summary>A game's achievements on one platform: the platform's id for each of the game's achievement ids.</summary>
    public interface IAchievementsContainer
    {
        /// <summary>The platform's id of the achievement, or "" for an id the game does not have.</summary>
        string GetAchivementNativeId(string name);
    }
}
