// Stand-in for Google Play Games: sign-in answers not signed in, unless the program (a test's own
// call) signed a player in with PlayGamesPlatform.SignInAs; the achievements screen and the achievement
// reports are recorded (UnityEngine.StandIn.Device) and answered with NotAuthorized or false.
using System;
using UnityEngine.StandIn;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static string _player;
        static bool _authenticated;

        static PlayGamesPlatform() => Engine.Resetting += () => { _player = null; _authenticated = false; };

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        /// <summary>The player the next sign-in signs in (not Google Play Games'): a test's own call.</summary>
        public static void SignInAs(string playerId) => _player = playerId;

        public void Authenticate(Action<bool, string> callback)
        {
            Device.Record("GooglePlayGames Authenticate");
            _authenticated = _player != null;
            callback(_authenticated, _authenticated ? "" : "not signed in");
        }

        public bool IsAuthenticated() => _authenticated;

        public string GetUserId() => _authenticated ? _player : "0";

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
