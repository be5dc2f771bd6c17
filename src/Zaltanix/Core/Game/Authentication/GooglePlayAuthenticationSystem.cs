/*
 * Signs the player in through the Play Games platform and reports the outcome through one of two
 * callbacks, passing on the platform's message. The user id is read only after the platform
 * reports a signed-in player.
 */
using System;
using GooglePlayGames;

namespace Zaltanix.Core.Game.Authentication
{
    /// <summary>Sign-in with Google Play Games.</summary>
    public class GooglePlayAuthenticationSystem : IAuthenticationSystem
    {
        public string SocialNetworkName => "GooglePlay";

        public bool IsAuthenticated()
        {
            return PlayGamesPlatform.Instance.IsAuthenticated();
        }

        public void Authenticate(Action<string> success, Action<string> failure)
        {
            // Either callback may be null. The platform's result picks exactly one of them.
            PlayGamesPlatform.Instance.Authenticate((signedIn, message) =>
            {
                if (signedIn)
                {
                    success?.Invoke(message);
                }
                else
                {
                    failure?.Invoke(message);
                }
            });
        }

        /// <summary>The signed-in player's id; null while no one is signed in.</summary>
        public string GetUserId()
        {
            return IsAuthenticated() ? PlayGamesPlatform.Instance.GetUserId() : null;
        }
    }
}
