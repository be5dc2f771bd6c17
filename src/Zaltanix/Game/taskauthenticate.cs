/*
 * Startup task that uses two PlayerPrefs flags to decide whether to sign in through
 * IAuthenticationSystem, and completes whether sign-in succeeds or fails. After a success it keeps
 * listening past its own completion for the next LoginOkEvent. If the local user is still
 * unlinked, it then checks the server for a social link and requests one when none exists.
 */
using Zaltanix.Core.Game.Authentication;
using Zaltanix.Messaging;
using zaltanix.coreserver.calls.user;
using zaltanix.kernel;
using zaltanix.taskmanager;
using zaltanix.corebase.user;
using Zaltanix.Kernel;
using Zenject;
using zaltanix.coreserver;

namespace zaltanix.game
{
	public class TaskAuthenticate : Task
	{
		[Inject] IAuthenticationSystem _authenticateSystem;
		[Inject(Id = "localplayer")] UserModel _userModel;
        [Inject] coreserver.calls.CallFactory _callFactory;
        [Inject] IMessageBusGlobalSubscriber _messageBus;
		[Inject] protected CoreServerSettings serverSettings;

		protected override void DoStart()
		{
            if (serverSettings.AvoidSocialLinking)
            {
                Complete();
                return;
            }

            // Signs in again when the HasBeenAuthenticated flag is set but the system is not
            // authenticated now. Otherwise sign-in is tried only once ever: HasTriedAuthentication
            // is set before the call, so a failure is never retried.
            if (PlayerPrefsX.GetBool("HasBeenAuthenticated", false) && !_authenticateSystem.IsAuthenticated())
			{
				_authenticateSystem.Authenticate(OnAuthenticateSuccess, OnAuthenticateFailed);
			}
			else if (!PlayerPrefsX.GetBool("HasTriedAuthentication", false))
			{
				PlayerPrefsX.SetBool("HasTriedAuthentication", true);
				_authenticateSystem.Authenticate(OnAuthenticateSuccess, OnAuthenticateFailed);
			}
			else
			{
				Complete();
			}
		}

		private void OnAuthenticateSuccess(string info)
		{
			// Subscribing before Complete lets OnLoginOk run after the task has ended; it
			// unsubscribes on the first event.
			_messageBus.Subscribe<LoginOkEvent>(OnLoginOk);
			Complete();
		}

		private void OnAuthenticateFailed(string info)
		{
			Complete();
		}

		private void OnLoginOk(IMessageBusEvent message)
		{
			_messageBus.UnSubscribe<LoginOkEvent>(OnLoginOk);
			if (!_userModel.IsUserModelLinked)
			{
				var link = _callFactory.Create<CallCheckLink>();

				if (!_authenticateSystem.IsAuthenticated())
				{
					return;
				}

				link.id = _authenticateSystem.GetUserId();
				link.Call(
					(reply) =>
					{
					},
					(reply) =>
					{
						if (reply.errorCode == ErrorCodes.SocialNetworkLinkDoesNotExist)
						{
							var linkAccount = _callFactory.Create<CallUpdateLink>();
							linkAccount.idUser = _userModel.id_user;
							linkAccount.id = _authenticateSystem.GetUserId();
							linkAccount.socialNetwork = _authenticateSystem.SocialNetworkName;
							linkAccount.Call(
								(linkReply) =>
								{
								},
								(linkReply) =>
								{
								});
						}
					});
			}
		}
    }
}
