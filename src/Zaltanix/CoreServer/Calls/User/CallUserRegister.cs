using Zenject;

namespace zaltanix.coreserver.calls.user
{
    /// <summary>Registers a new guest; the server answers with the user, a session and the game's data.</summary>
    public class CallUserRegister : CallBase
    {
        public string device;
        public string country;
        public string session;

        public class Factory : PlaceholderFactory<CallUserRegister>
        {
        }

        /// <summary>The new user is the one this device logs in as from now on.</summary>
        protected override void OnSuccess()
        {
            gameData.LocalUserId = userModel.id_user;
        }
    }
}
