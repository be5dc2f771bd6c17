// Stand-in for Google Play Games: the player is never signed in; the achievements screen is recorded
// (UnityEngine.StandIn.Device) and answered with NotAuthorized.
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
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum UIStatus { NotAuthorized = -3 }
}
