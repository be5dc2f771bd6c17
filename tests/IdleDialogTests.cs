/*
 * Drives the idle game's dialogs as a player would: helpers click UI objects by hierarchy path or
 * press keys and then advance one engine frame. Shown finds the visible menu of a type. Most tests
 * start the game with StartIdle, while the login tests point the splash at a local server port and
 * start the Idle scene themselves. Restarts use Application.Quit followed by StartIdle, so checks
 * after them read state the game kept. Outside effects, such as opened links or platform calls,
 * are read from Device.Requests.
 */
using System;
using System.Linq;
using GooglePlayGames;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Frameworks.Achievements.Systems;
using zaltanix.idlecats;
using zaltanix.ui;
using Object = UnityEngine.Object;
using Server = GameServer.Server;

namespace Game.Tests
{
    /// <summary>The idle game's settings, quit, review, login and message dialogs and its achievements, as a player reaches them.</summary>
    public class IdleDialogTests : IdleGameTest
    {
        /// <summary>
        /// Returns null when no menu of that type is visible, which is how the tests check that a
        /// popup has closed.
        /// </summary>
        private static T Shown<T>() where T : BasicMenu => Object.FindObjectsOfType<T>().FirstOrDefault(m => m.isVisible);

        /// <summary>A player's touch on a UI object at that path, and the frame after it.</summary>
        private static void Click(string path)
        {
            // The path is the assertion message, so a failed click names its object. The step
            // after it lets the click's handlers run before the test reads any state.
            Assert.True(Pointer.Click(GameObject.Find(path)), path);
            Engine.Step();
        }

        private static void Key(string key)
        {
            Engine.PressKey(key);
            Engine.Step();
        }

        private static void OpenSettings() => Click("IdleUI/MainMenu/topButtonsWidget/settingsButton");

        private static bool Muted(AudioSystem.ECategory category) =>
            Object.FindObjectOfType<AudioSystem>().GetAudioPlayers(category).All(player => player.volume == 0f);

        [Fact]
        public void TheMusicAndSoundCheckboxesMuteAndTheirFlagsStayAfterTheGameStartsAgain()
        {
            StartIdle();
            OpenSettings();
            Click("IdleUI/SettingsPopup/musicCheckbox/button");
            Click("IdleUI/SettingsPopup/sfxCheckbox/button");
            // Runs a second and a half of game time before the players' volumes are read.
            Engine.Run(1.5f);
            Assert.True(Muted(AudioSystem.ECategory.Music) && Muted(AudioSystem.ECategory.Fx));
            Assert.False(Shown<SettingsPopup>().musicCheckbox.isSelected);

            // Quitting and starting again checks that the mute flags are read back on start, not
            // just held by the running game.
            Application.Quit();
            StartIdle();
            Engine.Run(1.5f);

            Assert.False(MusicSystem.isMusicEnabled || MusicSystem.isSfxEnabled);
            Assert.True(Muted(AudioSystem.ECategory.Music) && Muted(AudioSystem.ECategory.Fx));
            OpenSettings();
            Assert.False(Shown<SettingsPopup>().sfxCheckbox.isSelected);
            // Clicking music again turns it back on and selects its checkbox, while sfx stays off.
            Click("IdleUI/SettingsPopup/musicCheckbox/button");
            Assert.True(MusicSystem.isMusicEnabled && Shown<SettingsPopup>().musicCheckbox.isSelected);
        }

        [Fact]
        public void TheSocialButtonLinksTheSignedInAccountThenTheGameStartsAgain()
        {
            StartIdle();
            // A fresh account id each run keeps the first link from meeting an account already
            // linked by an earlier run.
            PlayGamesPlatform.SignInAs("player-" + Guid.NewGuid().ToString("N"));
            OpenSettings();
            Click("IdleUI/SettingsPopup/socialConnectButton/button");
            RunUntil(() => Shown<LabelPopup>() != null);
            Assert.Equal("Your account is linked. The game will now restart.", Shown<LabelPopup>().descriptionLabel.text);

            // The old controller is kept so the wait below ends only once the restarted game's
            // controller is enabled.
            GameController before = Game;
            Click("IdleUI/LabelPopup/acceptButton");
            RunUntil(() => Game != null && Game != before && Game.isEnabled, 30f);
            // Moves the restarted game's main tutorial state machine to End before the settings
            // are opened again.
            Game.mainTutorial.GetComponent<PlayMakerFSM>().SetState("End");
            Engine.Step();
            OpenSettings();
            Click("IdleUI/SettingsPopup/socialConnectButton/button");
            RunUntil(() => Shown<LabelPopup>() != null);
            // Linking the same account again from the restarted game is reported as linked to
            // another game.
            Assert.Equal("This Google Play account is already linked to another game.", Shown<LabelPopup>().descriptionLabel.text);
        }

        [Fact]
        public void ContactOpensAMailToSupportWithThePlayersDetails()
        {
            StartIdle();
            OpenSettings();
            Click("IdleUI/SettingsPopup/contactButton");

            string mail = Assert.Single(Device.Requests, r => r.StartsWith("OpenURL mailto:support@"));
            // The user id line is compared in its escaped form, as it appears inside the mail
            // link.
            Assert.Contains(Uri.EscapeDataString("User id: " + Container.Resolve<zaltanix.corebase.user.UserModel>("localplayer").id_user), mail);
        }

        [Fact]
        public void RestorePurchasesShowsItsMessage()
        {
            StartIdle();
            OpenSettings();
            Click("IdleUI/SettingsPopup/restorePurchasesButton");

            Assert.Equal("Your purchases have been restored.", Shown<LabelPopup>().descriptionLabel.text);
        }

        [Fact]
        public void TheBackKeyAsksToQuitLaterClosesTheQuestionAndAcceptQuits()
        {
            StartIdle();
            Key("escape");
            Click("IdleUI/QuitPopup/laterButton");
            // Half a second lets the popup finish closing before Shown is checked.
            Engine.Run(0.5f);
            Assert.Null(Shown<QuitPopup>());

            Key("escape");
            Click("IdleUI/QuitPopup/acceptButton");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void TheBackKeyClosesThePopupOnTopBeforeAskingToQuit()
        {
            StartIdle();
            OpenSettings();
            Click("IdleUI/SettingsPopup/restorePurchasesButton");

            // Each escape closes only the topmost popup: first the message, then the settings.
            // Only a third press, with nothing open, asks to quit.
            Key("escape");
            Assert.Null(Shown<LabelPopup>());
            Assert.NotNull(Shown<SettingsPopup>());
            Key("escape");
            Assert.Null(Shown<SettingsPopup>());
            Assert.Null(Shown<QuitPopup>());
            Key("escape");
            Assert.NotNull(Shown<QuitPopup>());
        }

        [Fact]
        public void MessageDialogsAnswerTheirButtonsTheBackKeyAndTheirBackground()
        {
            StartIdle();
            MenuProvider menus = Container.Resolve<MenuProvider>();
            ConfirmationPopup confirmation = menus.GetMenuNow<ConfirmationPopup>("ConfirmationPopup");
            string answer = null;
            confirmation.SetAcceptButtonCallback(() => answer = "accepted");
            confirmation.SetCancelButtonCallback(() => answer = "cancelled");
            confirmation.Show();
            // Escape on the shown confirmation runs its cancel callback.
            Key("escape");
            Assert.Equal("cancelled", answer);
            // Half a second lets the confirmation close before it is shown again for the accept
            // check.
            Engine.Run(0.5f);
            confirmation.SetAcceptButtonCallback(() => answer = "accepted");
            confirmation.Show();
            Click("IdleUI/ConfirmationPopup/acceptButton/button");
            Assert.Equal("accepted", answer);

            Tap("MapController/Farm0/CropHut");
            Shown<CropPopup>().OnMaxCapacityInfoButtonClick();
            // A click on the info widget's blocker closes only the widget, while the crop popup
            // stays.
            Click("IdleUI/CropPopup/infoWidget/clickBlocker");
            Engine.Run(0.5f);
            Assert.False(Shown<CropPopup>().infoWidget.isVisible);

            WaitPopup wait = menus.GetMenuNow<WaitPopup>("WaitPopup");
            wait.Show();
            // Neither the background click nor escape closes the wait popup, and escape opens the
            // quit question on top of it.
            wait.OnPopupBackgroundClick();
            Key("escape");
            Assert.True(wait.isVisible);
            Assert.NotNull(Shown<QuitPopup>());
        }

        [Fact]
        public void AFailedLoginShowsItsPopupWhoseAcceptTriesAgain()
        {
            // Nothing listens on the free port yet, so the splash's login fails and shows its
            // popup.
            int port = Server.FreePort();
            Scenes.ServerUrl = "http://127.0.0.1:" + port + "/";
            Scenes.Start("Idle");
            RunUntil(() => Shown<LoginFailPopup>() != null);
            Assert.Equal("Could not connect to the server. Check your connection and try again.", Shown<LoginFailPopup>().descriptionLabel.text);

            // The server starts on that same port only now, so accepting the popup retries against
            // a live server. Disposing it ends the test.
            using (Server.Start(port, IdleData))
            {
                Click("Splash/LoginFailPopup/acceptButton");
                RunUntil(() => Game != null && Game.isEnabled, 30f);
            }
        }

        [Fact]
        public void TheBackKeyOnTheFailedLoginAsksToQuitAndAcceptQuits()
        {
            Scenes.ServerUrl = "http://127.0.0.1:" + Server.FreePort() + "/";
            Scenes.Start("Idle");
            RunUntil(() => Shown<LoginFailPopup>() != null);

            Key("escape");
            Click("Splash/QuitPopup/acceptButton");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void AServerThatNeedsANewerGameShowsTheUpdatePopupWhoseAcceptOpensTheStore()
        {
            using (Server server = Server.Start(Server.FreePort(), IdleData))
            {
                // Because the server requires client version 2.0, the splash shows the update
                // popup instead of logging in.
                server.MinClientVersion = "2.0";
                Scenes.ServerUrl = server.Url;
                Scenes.Start("Idle");
                RunUntil(() => Shown<ForceUpdatePopup>() != null);
                Click("Splash/ForceUpdatePopup/acceptButton");
            }
            // Accepting records a store request, yet the popup stays shown, so the player cannot
            // continue.
            Assert.Contains("OpenURL https://play.google.com/store/apps", Device.Requests);
            Assert.NotNull(Shown<ForceUpdatePopup>());
        }

        [Fact]
        public void ThePlayerIsAskedOnceToRateTheGameWhenTheMoneyEarnedReachesItsMark()
        {
            StartIdle();
            // Earned money is set to exactly the configured mark, and one frame later the review
            // popup is shown.
            Game.model.totalMoneyEarned = Game.gameStaticModel.GetGameConfig().app_review_total_money;
            Engine.Step();
            Click("IdleUI/ReviewPopup/acceptButton");
            Assert.Contains("Prime31 EtceteraAndroid.openReviewPageInPlayStore", Device.Requests);

            // One second after accept the popup is no longer shown.
            Engine.Run(1f);
            Assert.Null(Shown<ReviewPopup>());
        }

        [Fact]
        public void AchievementsReachGooglePlayWithTheirIdsAndItsButtonShowsThem()
        {
            StartIdle();
            // Money of 2e6 and farm level 3 are set before the restart, so the restarted game
            // starts from them when its achievements are checked.
            Game.model.currentMoney = 2e6;
            Farm(0).dynamicModel.level = 3;
            Application.Quit();
            StartIdle();
            PlayGamesPlatform.SignInAs("player-" + Guid.NewGuid().ToString("N"));

            IAchievementSystem achievements = Container.Resolve<IAchievementSystem>();
            Assert.True(achievements.IsUnlocked("IAT_AC_23") && achievements.IsUnlocked("IAT_AC_29") && achievements.IsUnlocked("IAT_AC_30"));
            // After sign-in, achievement 30's progress of 100 reaches Google Play Games under its
            // platform id.
            Assert.Contains("GooglePlayGames ReportProgress ANDROID_ACHIEVEMENT_ID_30 100", Device.Requests);
            Click("IdleUI/MainMenu/googlePlayButton/button");
            Assert.Contains("GooglePlayGames ShowAchievementsUI", Device.Requests);
        }
    }
}
