using System;

namespace Zaltanix.Core.Game.Authentication
{
    /// <summary>The platform's sign-in: success and failure get the service's message.</summary>
    public interface IAuthenticationSystem
    {
        string SocialNetworkName { get; }

        bool IsAuthenticated();

        void Authenticate(Action<string> success, Action<string> failure);

        string GetUserId();
    }
}
