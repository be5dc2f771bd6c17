/*
 * Drives the settings popup: a social sign-in toggle, music and sound effect checkboxes, the
 * version label, a support mail and a restore purchases message. On the first opening in a
 * process, two icon colors are cached in static fields. Each opening then syncs the social icon
 * and the checkboxes with the current authentication and mute state. The connect button signs in
 * when there is no user id and then asks the server whether that id is linked. If the server
 * reports the link missing, the link is created and accepting the confirmation restarts the game.
 * Each checkbox click flips the mute state of one audio category and redraws from the result.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Authentication;
using Zaltanix.Core.Game.Utils;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inapp;
using zaltanix.coreserver.calls.user;
using zaltanix.inapp;
using zaltanix.kernel;
using zaltanix.ui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats
{
	public class SettingsPopup : IdleCatsBasicPopup
	{
		public Image socialIcon;
		public TextMeshProUGUI socialDescriptionLabel;
		public CheckboxButton socialConnectButton;
		public TextMeshProUGUI versionLabel;

		public CheckboxButton musicCheckbox;
		public CheckboxButton sfxCheckbox;

		[Inject] private GameSettings _gameSettings;
		[Inject(Id = "localplayer")] private UserModel _userModel;
		[Inject] private IAuthenticationSystem _authenticateSystem;
		[Inject] private CallFactory _callFactory;
		[Inject] private MenuProvider _menuProvider;
		[Inject] private RestartManager _restartManager;
		[Inject] private IAssetProvider _assetProvider;
		[Inject] private MusicSystem _musicSystem;
		[Inject] private ColorLibrary _colorLibrary;
		[Inject] private GameStaticModel _gameStaticModel;
		[Inject] private DiContainer _zenject;
		[Inject] private GameController _gameController;
		[Inject] private FarmSystem _farmSystem;

		/// <summary>
		/// Static, so the colors are read from the color library only on the first opening and
		/// reused by later instances.
		/// </summary>
		private static Color _authenticatedColor;
		private static Color _notAuthenticatedColor;
		private static bool _isStaticInitialized;

		#region UI Methods
		public void OnInAnimationStart()
		{
			if (!_isStaticInitialized)
			{
				_authenticatedColor = this._colorLibrary.GetAssociatedColor("androidAuthenticatedColor");
				_notAuthenticatedColor = this._colorLibrary.GetAssociatedColor("androidNotAuthenticatedColor");

				_isStaticInitialized = true;
			}

			versionLabel.text = "v" + this._gameSettings.APP_VERSION;

			this.socialIcon.sprite = this._assetProvider.ProvideResourceByName<Sprite>("icon_google_play", false, CleanType.ON_EXIT_SCENE);
			this.socialDescriptionLabel.text = Language.Get("UI_SETTINGS_POPUP_ANDROID_DESC", "UI");
			this.socialConnectButton.Show();
			this.musicCheckbox.Show();
			this.sfxCheckbox.Show();

			this.RefreshSocialStatus();
			this.RefreshCheckbox(this.musicCheckbox, AudioSystem.ECategory.Music);
			this.RefreshCheckbox(this.sfxCheckbox, AudioSystem.ECategory.Fx);
		}

		public void OnOutAnimationStart()
		{
			this.UnsubscribeAppStorePurchase();
		}

		private void RefreshSocialStatus()
		{
			// A selected button and the authenticated color mean signed in; both are redrawn from
			// IsAuthenticated on every call.
			if (this._authenticateSystem.IsAuthenticated())
			{
				this.socialIcon.color = _authenticatedColor;
				this.socialConnectButton.Select();
			}
			else
			{
				this.socialIcon.color = _notAuthenticatedColor;
				this.socialConnectButton.Deselect();
			}
		}

		/// <summary>
		/// Forwards to OnSocialConnectButtonClick, so both button states run the same flow.
		/// </summary>
		public void OnSocialConnectedButtonClick()
		{
			this.OnSocialConnectButtonClick();
		}

		public void OnSocialConnectButtonClick()
		{
			// A non-null user id skips sign-in and goes straight to the link check.
			if (this._authenticateSystem.GetUserId() != null)
			{
				this.CheckLink();
			}
			else
			{
				this._authenticateSystem.Authenticate((id) =>
				{
					// On success the flag is saved through PlayerPrefsX, the status is redrawn and
					// the link is checked. On failure only the status is redrawn and the error is
					// logged.
					PlayerPrefsX.SetBool("HasBeenAuthenticated", true);
					this.RefreshSocialStatus();
					this.CheckLink();

				}, (error) =>
				{
					this.RefreshSocialStatus();
					Debug.LogError("OnSocialConnectButtonClick Authenticate error: " + error);
				});
			}
		}
		#region Link from Menu
		/// <summary>
		/// Asks the server whether the signed-in id is linked; a successful reply means it already
		/// is, and a message says so. On failure, only the SocialNetworkLinkDoesNotExist error
		/// leads anywhere, and other errors show nothing.
		/// </summary>
		public void CheckLink()
		{
			CallCheckLink checkLinkCall = this._callFactory.Create<CallCheckLink>();
			checkLinkCall.id = this._authenticateSystem.GetUserId();
			checkLinkCall.Call((reply) =>
			{
				LabelPopup menu = this._menuProvider.GetMenuNow<LabelPopup>("LabelPopup");
				menu.SetTitleText(Language.Get("UI_LABEL_POPUP_TITLE", "UI"));
				menu.SetDescriptionText(Language.Get("UI_SETTINGS_ALREADY_LINKED_MESSAGE", "UI"));
				menu.SetAcceptButtonCallback(null);
				menu.Show();
			},
			(reply) =>
			{
				if (reply.errorCode == ErrorCodes.SocialNetworkLinkDoesNotExist)
				{
					// Links the local user's id_user to the social id and network name. After
					// success, accepting the message restarts through RestartManager; a failed
					// link shows its error code in the message.
					CallUpdateLink linkCall = this._callFactory.Create<CallUpdateLink>();
					linkCall.idUser = this._userModel.id_user;
					linkCall.id = this._authenticateSystem.GetUserId();
					linkCall.socialNetwork = this._authenticateSystem.SocialNetworkName;
					linkCall.Call((linkReply) =>
					{
						LabelPopup menu = this._menuProvider.GetMenuNow<LabelPopup>("LabelPopup");
						menu.SetTitleText(Language.Get("UI_LABEL_POPUP_TITLE", "UI"));
						menu.SetDescriptionText(Language.Get("UI_SETTINGS_SUCCESS_LINKED_MESSAGE", "UI"));
						menu.SetAcceptButtonCallback(delegate ()
						{
							this._restartManager.Restart();
						});
						menu.Show();
					},
					(linkReply) =>
					{
						LabelPopup menu = this._menuProvider.GetMenuNow<LabelPopup>("LabelPopup");
						menu.SetTitleText(Language.Get("UI_LABEL_POPUP_TITLE", "UI"));
						menu.SetDescriptionText(string.Format(Language.Get("UI_SETTINGS_FAIL_LINKED_MESSAGE", "UI"), linkCall.errorCode.ToString()));
						menu.SetAcceptButtonCallback(null);
						menu.Show();
					});
				}
			});
		}
		#endregion

		public void OnContactButtonClick()
		{
			// Opens a mail draft to support. The subject is fixed and the body holds the user id,
			// nick, platform, device model and app version.
			string email = "support@game-studio.example";
			string subject = EscapeURL("Idle Airport Tycoon, support");
			string body = EscapeURL("User id: " + this._userModel.Id + "\n Nick: " + this._userModel.nick + "\n Platform: " + Application.platform + "\n Device: " + SystemInfo.deviceModel + "\n Version: " + Application.version + "\n-----------------------------------------------------\n");

			Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
		}

		private string EscapeURL(string url)
		{
			return WWW.EscapeURL(url).Replace("+", "%20");
		}

		public void OnMusicCheckboxClick()
		{
			this.ToggleCheckbox(this.musicCheckbox, AudioSystem.ECategory.Music);
		}

		public void OnSfxCheckboxClick()
		{
			this.ToggleCheckbox(this.sfxCheckbox, AudioSystem.ECategory.Fx);
		}

		/// <summary>
		/// Flips the category's mute state and redraws the checkbox from the new state. The return
		/// value is the state before the flip, true if the category was muted.
		/// </summary>
		private bool ToggleCheckbox(CheckboxButton soundCheckbox, AudioSystem.ECategory category)
		{
			bool wasMuted = this._musicSystem.IsMute(category);

			if (wasMuted)
			{
				this._musicSystem.Unmute(category);
			}
			else
			{
				this._musicSystem.Mute(category);
			}

			this.RefreshCheckbox(soundCheckbox, category);

			return wasMuted;
		}

		/// <summary>
		/// Selected means audible, so a muted category deselects its checkbox.
		/// </summary>
		private void RefreshCheckbox(CheckboxButton soundCheckbox, AudioSystem.ECategory category)
		{
			bool isMuted = this._musicSystem.IsMute(category);

			if (isMuted)
			{
				soundCheckbox.Deselect();
			}
			else
			{
				soundCheckbox.Select();
			}
		}

		public void OnRestorePurchasesButtonClick()
		{
			LabelPopup menu = this._menuProvider.GetMenuNow<LabelPopup>("LabelPopup");
			menu.SetTitleText(Language.Get("UI_LABEL_POPUP_TITLE", "UI"));
			menu.SetDescriptionText(Language.Get("UI_RESTORE_PURCHASES_SUCCESS_DESC", "UI"));
			menu.Show();
		}

		private void UnsubscribeAppStorePurchase()
		{			
		}
		#endregion
		#region AnyStore Methods

		/// <summary>
		/// Claims the in-app for the bought sku on the server by its id. On success premium
		/// researches are refreshed, and the research_pure_water in-app also refreshes
		/// FRUIT_VALUE_MULT_IT research on every farm. The failure callback does nothing.
		/// </summary>
		private void OnPurchaseSuccess(string sku)
		{
			InAppStaticModel inAppStaticModel = this._gameStaticModel.GetInAppBySku(sku);
			string inAppId = inAppStaticModel.id;

			CallClaimInapp call = this._zenject.Resolve<CallClaimInapp>();
			call.inApp = inAppId;
			call.Call((callObject) =>
			{
				this._gameController.RefreshPremiumResearches();

				if (inAppId == "research_pure_water")
				{
					for (int i = 0; i < this._farmSystem.modelManager.models.Count; i++)
					{
						FarmModel farmModel = this._farmSystem.modelManager.models[i];
						this._farmSystem.RefreshResearch(farmModel, ResearchStaticModel.eResearchType.FRUIT_VALUE_MULT_IT);
					}
				}
			},
			(callObject) =>
			{
			});
		}
		#endregion
	}
}
