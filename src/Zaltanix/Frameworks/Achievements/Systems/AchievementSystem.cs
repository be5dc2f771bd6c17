using GooglePlayGames;
using UnityEngine;
using Zaltanix.Frameworks.Achievements.Model;
using Zenject;

namespace Zaltanix.Frameworks.Achievements.Systems
{
    /// <summary>
    /// Keeps the player's achievements on the device (PlayerPrefs), which IsUnlocked reads, and
    /// reports each step and unlock to the platform's achievements service (Google Play Games) under
    /// the platform's id; a report the service does not take is only logged. An id the game's
    /// container does not know is refused with a warning.
    /// </summary>
    public class AchievementSystem : IAchievementSystem
    {
        private const string UnlockedKey = "Achievement.Unlocked.";
        private const string ProgressKey = "Achievement.Progress.";

        [Inject] private IAchievementsContainer _container;

        public void AddProgress(string id, int steps)
        {
            string nativeId = NativeId(id);
            if (nativeId == null || steps <= 0)
            {
                return;
            }
            PlayerPrefs.SetInt(ProgressKey + id, PlayerPrefs.GetInt(ProgressKey + id, 0) + steps);
            PlayGamesPlatform.Instance.IncrementAchievement(nativeId, steps, reported => Reported(id, "progress", reported));
        }

        public bool IsUnlocked(string id)
        {
            return PlayerPrefs.GetInt(UnlockedKey + id, 0) == 1;
        }

        public void Unlock(string id)
        {
            string nativeId = NativeId(id);
            if (nativeId == null || IsUnlocked(id))
            {
                return;
            }
            PlayerPrefs.SetInt(UnlockedKey + id, 1);
            PlayGamesPlatform.Instance.ReportProgress(nativeId, 100.0, reported => Reported(id, "unlock", reported));
        }

        private string NativeId(string id)
        {
            string nativeId = _container.GetAchivementNativeId(id);
            if (string.IsNullOrEmpty(nativeId))
            {
                Debug.LogWarning("Achievement " + id + " is not one of the game's achievements");
                return null;
            }
            return nativeId;
        }

        private static void Reported(string id, string what, bool reported)
        {
            if (!reported)
            {
                Debug.Log("Achievement " + id + ": the " + what + " was kept on the device; the achievements service did not take it");
            }
        }
    }
}
