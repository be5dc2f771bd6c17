/*
 * Covers statistics, an expiring list run on a controllable clock, analytics events, achievements,
 * and manual test scenes driven by text commands such as "tap", "call" and "key". Logged captures
 * Unity log messages for the length of one action, and Run feeds command lines to Commands.Execute
 * and returns what they wrote. Device.Requests records outgoing platform calls. Tests compare only
 * the entries added after their own starting count, or filter them by prefix.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using Prime31;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Base.Model.Statistics;
using Zaltanix.Frameworks.Achievements.Systems;
using Zaltanix.Frameworks.Statistics;
using Zaltanix.Kernel.Collections;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Test.MVC;
using Zenject;
using zaltanix.corebase;

namespace Game.Tests
{
    /// <summary>The framework's statistics, expiring lists, analytics and achievements, and its manual scenes driven by typed input.</summary>
    public class FrameworkTests : PlayerTest
    {
        /// <summary>
        /// Lets a test set the time directly through now instead of waiting.
        /// </summary>
        private sealed class Clock : ITimeProvider
        {
            public double now;

            public double GetTime() => now;
        }

        private static List<string> Logged(System.Action action)
        {
            List<string> logged = new List<string>();
            Application.LogCallback log = (text, stack, type) => logged.Add(text);
            Application.logMessageReceived += log;
            // The handler is removed in finally, so a throwing action does not leave it capturing
            // logs in later tests.
            try { action(); }
            finally { Application.logMessageReceived -= log; }
            return logged;
        }

        private static string Run(params string[] lines)
        {
            StringWriter output = new StringWriter();
            // All lines write to the same output in order.
            foreach (string line in lines) Commands.Execute(line, output);
            return output.ToString();
        }

        [Fact]
        public void NegativeStatisticStepIsIgnored()
        {
            DiContainer container = Scenes.LoadTestScene("TestStatistics");
            // The statistic is kept on the player model bound as "localplayer" in the project
            // container, not in the scene container.
            IGameDynamicModel player = ProjectContext.Instance.Container.Resolve<IGameDynamicModel>("localplayer");
            IStatisticsProvider statistics = container.Resolve<IStatisticsProvider>();

            statistics.AddProgress("KILLED_ZOMBIES", 5);
            // The negative step is ignored, so the total stays 5.
            statistics.AddProgress("KILLED_ZOMBIES", -5);

            Assert.Equal(5, player.GetStatistic("KILLED_ZOMBIES").int_value);
        }

        [Fact]
        public void ExpiringEntryExpiresWhenItsWindowHasPassedAndAnUpdateRestartsIt()
        {
            Clock clock = new Clock { now = 100 };
            // A window of 2 seconds, counted from 100 when the entry is added.
            ExpirablePartialUniqueList<string> list = new ExpirablePartialUniqueList<string>(clock, 2);
            list.Add("friend");

            clock.now = 101.999;
            Assert.False(list.IsExpired("friend"));
            // The boundary counts as expired: 102 - 100 = 2 reaches the window, while 1.999 does
            // not.
            clock.now = 102;
            Assert.True(list.IsExpired("friend"));
            Assert.False(list.IsComplete("friend"));

            // Updating restarts the window from the current time, so with the clock still at 102
            // the full 2 seconds remain.
            list.SetAsUpdated("friend");
            Assert.True(list.IsComplete("friend"));
            Assert.False(list.IsExpired("friend"));
            Assert.Equal(2f, list.CalculateTimeToExpire("friend"));
        }

        [Fact]
        public void AnalyticsEventWithAFieldGameAnalyticsRefusesIsNotSent()
        {
            Scenes.LoadTestScene("TestAnalyticsController");
            IAnalyticsProvider analytics = ProjectContext.Instance.Container.Resolve<IAnalyticsProvider>();
            // Counted first so the check below sees only this test's requests.
            int sent = Device.Requests.Count;

            // A refused event returns false and sends nothing, while the video ad event goes out
            // even with null fields.
            Assert.False(analytics.SendEvent(new ResourceEvent(ResourceEvent.EType.Subtraction, "shop", "pack:1", 10, "gems")));
            Assert.True(analytics.SendEvent(new VideoAdEvent(VideoAdEvent.VIDEO_AD_EVENT_ACTION.GoldBirdFail, null, null)));

            Assert.Equal(new[] { "GameAnalytics NewDesignEvent VideoAd:GoldBirdFail" }, Device.Requests.Skip(sent));
        }

        [Fact]
        public void AirportAchievementsAreKeptOnTheDeviceAndReportedUnderTheAndroidIds()
        {
            DiContainer container = Scenes.LoadTestScene("TestWebEngine");
            // The installer type is looked up by name in the game assembly. It is injected and its
            // bindings installed by hand before the achievement system is resolved.
            MonoInstaller installer = (MonoInstaller)new GameObject("Achievements")
                .AddComponent(Scenes.GameAssembly.GetType("Zaltanix.Airport.Achievements.DiAirportAchievementsInstaller"));
            container.Inject(installer);
            installer.InstallBindings();
            IAchievementSystem achievements = container.Resolve<IAchievementSystem>();

            achievements.AddProgress("IAT_AC_3", 1);
            achievements.Unlock("IAT_AC_29");
            achievements.Unlock("UNKNOWN");
            // Unlocking an id a second time reports nothing more, and an unknown id is ignored, as
            // the single ReportProgress entry shows.
            achievements.Unlock("IAT_AC_29");

            Assert.True(achievements.IsUnlocked("IAT_AC_29"));
            Assert.False(achievements.IsUnlocked("UNKNOWN"));
            // Incremental progress is sent as an increment of 1, and an unlock as progress 100,
            // each under the mapped Android id.
            Assert.Equal(new[] { "GooglePlayGames IncrementAchievement ANDROID_ACHIEVEMENT_ID_3 1", "GooglePlayGames ReportProgress ANDROID_ACHIEVEMENT_ID_29 100" },
                Device.Requests.Where(r => r.StartsWith("GooglePlayGames")));
        }

        [Fact]
        public void AssertionButtonsLogTheirMessagesAsTheirModesSay()
        {
            Scenes.Start("TestAssertions");
            // One second lets the scene start before input is sent.
            Engine.Run(1f);

            List<string> first = Logged(() => Run("tap AssertButton01", "tap AssertButton02"));
            List<string> sixth = Logged(() => Run("call TestAssertions.OnAssertButton06Clicked"));

            // The two taps together log a single message.
            Assert.Equal(new[] { "Assertion: Not equal values" }, first);
            Assert.Equal(new[] { "Assertion: Class is null.", "Assertion: Class is not null", "OK", "Assertion: Is not true", "OK" }, sixth);
        }

        [Fact]
        public void PooledControllerShowsViewsMadeThroughTheContainerAndReusesThemOnceFreed()
        {
            Scenes.Start("TestPooledController");
            Engine.Run(1f);

            Run("call TestPooledController.DoTest");
            TextMesh[] texts = Object.FindObjectsOfType<TextMesh>();
            Run("call TestPooledController.DoTest");

            // Views created through the container carry their own texts: one framed "Miau![...]"
            // and one "Purr".
            Assert.Contains(texts, t => t.text.StartsWith("Miau![") && t.text.EndsWith("]"));
            Assert.Contains(texts, t => t.text == "Purr");
            // Sorted by instance id, the set of text objects is the same after the second run, so
            // freed views were reused instead of new ones being made.
            Assert.Equal(texts.OrderBy(t => t.GetInstanceID()), Object.FindObjectsOfType<TextMesh>().OrderBy(t => t.GetInstanceID()));
            Run("call TestPooledController.FreeAllViews");
            // FindObjectsOfType returns only active objects, so freed views no longer appear.
            Assert.Empty(Object.FindObjectsOfType<AnimalView>());
        }

        [Fact]
        public void AudioKeysPlayTheClipsTheTestNamesAndABusyLowPrioritySoundIsDropped()
        {
            Scenes.Start("TestAudioSystem");
            Engine.Run(1f);
            AudioSystem audio = Object.FindObjectOfType<AudioSystem>();

            Run("key a", "key b", "key m", "key a");
            // Sounds are picked at random from numbered clips, hence the patterns below. "m" plays
            // music in the Fx category as well.
            List<string> playing = audio.GetAudioPlayers(AudioSystem.ECategory.Fx).Where(p => p.isPlaying).Select(p => p.clip.name).ToList();
            Run("key a", "key b");

            Assert.Equal(4, playing.Count);
            Assert.Matches("^interface[1-5]$", playing[0]);
            Assert.Matches("^sword-unsheathe[2-4]$", playing[1]);
            Assert.Equal("TestMusic", playing[2]);
            List<string> now = audio.GetAudioPlayers(AudioSystem.ECategory.Fx).Select(p => p.clip.name).ToList();
            // After the second "a" and "b", players 1 and 2 keep their clips, and only the first
            // player changes, now playing a sword clip.
            Assert.Equal(playing.Skip(1).Take(2), now.Skip(1).Take(2));
            Assert.Matches("^sword-unsheathe[2-4]$", now[0]);
        }

        [Fact]
        public void GoingToTheBackgroundHandsTheGeneratorsNotificationsToTheDevice()
        {
            Scenes.Start("TestNotificationGenerator");
            Engine.Run(1f);

            Run("call LocalPushNotificationController.OnApplicationPause true");
            // Scheduling happens on the pause itself; each entry gives title, delay in seconds and
            // extra data.
            List<string> scheduled = EtceteraAndroid.Scheduled.Values.Select(n => n.title + " " + n.secondsFromNow + " " + n.extraData).ToList();
            Run("call LocalPushNotificationController.OnApplicationPause false");

            Assert.Equal(new[] { "TITLE_0 5 TEST_0", "TITLE_1 10 TEST_1" }, scheduled);
            // Returning from the background removes every scheduled notification.
            Assert.Empty(EtceteraAndroid.Scheduled);
        }
    }
}
