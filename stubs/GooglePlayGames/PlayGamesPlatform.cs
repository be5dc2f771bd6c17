// Stand-in for Google Play Games: the player is never signed in; the achievements screen and the
// achievement reports are recorded (UnityEngine.StandIn.Device) and answered with NotAuthorized or false.
using System;
using UnityEngine.StandIn;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public void ShowAchievementsUI(Action<BasicApi.UIStatus> callback)
        {
            Device.Record("GooglePlayGames ShowAchievementsUI");
            callback?.Invoke(BasicApi.UIStatus.NotAuthorized);
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            Device.Record("GooglePlayGames IncrementAchievement " + achievementID + " " + steps);
            callback?.Invoke(false);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Device.Record("GooglePlayGames ReportProgress " + achievementID + " " + progress.ToString(System.Globalization.CultureInfo.InvariantCulture));
            callback?.Invoke(false);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum UIStatus { NotAuthorized = -3 }
}
