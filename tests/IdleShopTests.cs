/*
 * Drives the idle game through its UI the way a player would, touching objects under the IdleUI
 * canvas and stepping the engine, then checks resources, models and visible menus after each flow.
 * Each test begins with StartIdle and opens a popup by clicking its opener first, because Click
 * finds objects by path and fails if nothing active is there. BuyBooster and UseBooster chain shop
 * and inventory clicks, then wait on the gem count or on popup visibility rather than a fixed
 * time, so the next step starts with the popup closed. Billing does not pay unless a test turns it
 * on, and a try/finally turns it back off so other tests still see cancelled purchases.
 */
using System;
using System.Linq;
using Billing;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using zaltanix;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using zaltanix.idlecats;
using zaltanix.kernel;
using Zaltanix.Core.Game.Base.Model.Quests;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The idle game's shop, boosters, sales, videos, birds, welcome back, daily reward, quests and challenges, as the player reaches them.</summary>
    public class IdleShopTests : IdleGameTest
    {
        /// <summary>
        /// Reads the gem resource through the user controller on every use, so a comparison made
        /// before a click and another made after it both see current values.
        /// </summary>
        private static int Gems => Container.Resolve<UserController>().GetResourceAmount("gems");

        /// <summary>
        /// Server timestamp in seconds, read fresh on every use; booster and video end times are
        /// measured against it, which is why ranges below allow a second or two of slack.
        /// </summary>
        private static int Now => Container.Resolve<ServerTimeController>().GetServerTimestamp();

        /// <summary>A touch on a UI object at that path under the game's canvas, and the frame after it.</summary>
        private static void Click(string path)
        {
            // GameObject.Find returns only active objects, so a closed popup or hidden button
            // fails the assertion below with the path in its message.
            GameObject go = GameObject.Find("IdleUI/" + path);
            Assert.True(go != null, "nothing active at " + path);
            // The boolean from Pointer.Click is asserted as well, so an active object that refuses
            // the touch also fails the test here.
            Assert.True(Pointer.Click(go), "no click on " + path);
            // One frame is stepped so the click's handlers run before the caller inspects
            // anything.
            Engine.Step();
        }

        /// <summary>
        /// True when any instance of the menu type is visible; with no instance found, Any gives
        /// false.
        /// </summary>
        private static bool Visible<T>() where T : zaltanix.ui.BasicMenu => Object.FindObjectsOfType<T>().Any(m => m.isVisible);

        /// <summary>
        /// Buys the booster at that widget index on the shop's second tab and returns only once
        /// gems have dropped and the shop has closed; index 0 takes the starting 50 gems down to
        /// 30.
        /// </summary>
        private static void BuyBooster(int index)
        {
            Click("MainMenu/shopButton");
            Click("ShopPopup/tabButtons1");
            // Gems are read before the purchase so the wait below ends as soon as any charge
            // lands, whatever the booster's price.
            int gems = Gems;
            Click("ShopPopup/boosterShopWidgetsLayoutObject/boosterShopWidgets" + index + "/purchaseButton");
            RunUntil(() => Gems < gems);
            Click("ShopPopup/closeButton");
            // Waiting for the shop to close keeps the next Click from landing while the shop still
            // covers the main menu.
            RunUntil(() => !Visible<ShopPopup>());
        }

        /// <summary>
        /// Uses the booster at that inventory index and waits until the inventory popup has closed.
        /// </summary>
        private static void UseBooster(int index)
        {
            Click("MainMenu/boosterInventoryButton");
            // 0.3 s lets the inventory popup open before its use button is looked up.
            Engine.Run(0.3f);
            Click("BoosterInventoryPopup/boosterItemWidgets" + index + "/useButton");
            RunUntil(() => !Visible<BoosterInventoryPopup>());
        }

        [Fact]
        public void AGemPackEndsUnpaidAndGrantsNothing()
        {
            StartIdle();
            Click("MainMenu/shopButton");
            // With billing not paying, tapping the first gem pack starts a store purchase that
            // ends cancelled.
            Click("ShopPopup/shopWidgetsLayoutObject/shopWidgets0");

            Engine.Run(1f);
            // The device's request log records the purchase with its outcome; the product id is
            // compared exactly as written.
            Assert.Contains("billing purchase com.example.game.gems_1: cancelled", Device.Requests);
            // The wait popup shown during a purchase must be gone after the cancel, and gems stay
            // at the starting 50 in both the model and the label.
            Assert.False(Visible<WaitPopup>());
            Assert.Equal(50, Gems);
            Assert.Equal("50", Menu.gemsLabel.text);
        }

        [Fact]
        public void TheGemPacksFeaturedLabelsShowText()
        {
            StartIdle();
            Click("MainMenu/shopButton");
            // Three pack widgets in list order; only the first has an empty featured label.
            Assert.Equal(new[] { "", "Best value", "Most popular" }, Object.FindObjectOfType<ShopPopup>().shopWidgets.Select(w => w.featuredLabel.text));
        }

        [Fact]
        public void ABoosterIsBoughtWithGemsAndRefusedWithTooFew()
        {
            StartIdle();
            BuyBooster(0);

            // 50 starting gems minus the first booster leave 30, so that booster costs 20.
            Assert.Equal(30, Gems);
            Assert.Equal(1, Container.Resolve<GameDynamicModel>("localplayer").GetItemByTemplateId("BOLT_2").quantity);
            Click("MainMenu/shopButton");
            Click("ShopPopup/tabButtons1");
            // BOLT_50 is picked by its static model id rather than its position, since only its
            // affordability is checked.
            BoosterShopWidget bolt50 = Object.FindObjectsOfType<BoosterShopWidget>().Single(w => w.boosterStaticModel.id == BoosterStaticModel.eBoosterId.BOLT_50);
            // With 30 gems its real purchase button is hidden and the disabled one is shown in its
            // place.
            Assert.False(bolt50.purchaseButton.gameObject.activeSelf);
            Assert.True(bolt50.disabledPurchaseButton.gameObject.activeSelf);
            // The click handler is called directly to get past the hidden button; gems stay at 30
            // and no BOLT_50 item appears, so the purchase is refused without a charge.
            bolt50.OnButtonClick();
            Engine.Run(1f);
            Assert.Equal(30, Gems);
            Assert.Null(Container.Resolve<GameDynamicModel>("localplayer").GetItemByTemplateId("BOLT_50"));
        }

        [Fact]
        public void AUsedBoosterRunsForItsDurationAndTheMainMenuShowsItsTimer()
        {
            StartIdle();
            BuyBooster(0);
            // Multiplier read before the booster is used, as the base for the doubling checked
            // below.
            double earnings = Game.farmSystem.GetEarningsMultiplier(Now);

            UseBooster(0);

            // BOLT_2 runs 600 s; the range allows up to two seconds spent in the frames between
            // the use and this read.
            Assert.InRange(Game.model.GetBoosterEndTimestamp(BoosterStaticModel.eBoosterId.BOLT_2) - Now, 598, 600);
            // The running booster doubles the earnings multiplier, compared to six decimals.
            Assert.Equal(earnings * 2, Game.farmSystem.GetEarningsMultiplier(Now), 6);
            // The single bought BOLT_2 is gone from the items after its use.
            Assert.Null(Container.Resolve<GameDynamicModel>("localplayer").GetItemByTemplateId("BOLT_2"));
            Assert.True(Menu.boosterBonusWidgets[0].gameObject.activeSelf);
            // The timer reads 00:10:00 or 00:09:5x, so at most ten seconds may pass between the
            // use and this check.
            Assert.Matches("^00:(09:5|10:00)", Menu.boosterBonusWidgets[0].timeLeftLabel.text);
        }

        [Fact]
        public void ABoosterUsedWhileItRunsEndsItsDurationLater()
        {
            StartIdle();
            BuyBooster(0);
            BuyBooster(0);
            UseBooster(0);
            // End time after the first use; the second use extends from this end rather than from
            // now, giving exactly end + 600.
            int end = Game.model.GetBoosterEndTimestamp(BoosterStaticModel.eBoosterId.BOLT_2);

            UseBooster(0);

            Assert.Equal(end + 600, Game.model.GetBoosterEndTimestamp(BoosterStaticModel.eBoosterId.BOLT_2));
        }

        [Fact]
        public void APaidGemPackBuysTheTimeMachineWhichPaysAnHourOfEarnings()
        {
            StartIdle();
            // Billing pays only inside the try block, and finally turns it back off even if a wait
            // below times out.
            BillingService.SetPays(true);
            try
            {
                Click("MainMenu/shopButton");
                Click("ShopPopup/shopWidgetsLayoutObject/shopWidgets0");
                // The first pack grants 100 gems: 50 + 100 = 150.
                RunUntil(() => Gems == 150);
                Click("ShopPopup/closeButton");
                RunUntil(() => !Visible<ShopPopup>());
            }
            finally
            {
                BillingService.SetPays(false);
            }
            // With 150 gems the booster at index 5 is affordable.
            BuyBooster(5);
            // An hour of earnings is computed before the use, as the floor for the money the time
            // machine must pay.
            double money = Game.model.currentMoney, hour = Game.farmSystem.CalculateMoneyEarned(Now, Now + 3600);

            // Its widget is hidden while the server consumes it.
            Click("MainMenu/boosterInventoryButton");
            Engine.Run(0.3f);
            // Index 5 is the booster bought just above.
            BoosterItemWidget widget = Object.FindObjectOfType<BoosterInventoryPopup>().boosterItemWidgets[5];
            Pointer.Click(widget.useButton.gameObject);
            widget.Hide();
            RunUntil(() => !Visible<BoosterInventoryPopup>());

            // The time machine's use shows its loading screen.
            Assert.True(Visible<TimeMachineLoadingScreen>());
            // Money grows by at least the hour, plus up to two seconds of regular earnings from
            // the frames run meanwhile.
            Assert.InRange(Game.model.currentMoney - money, hour, hour + Game.model.moneyEarnings * 2);
        }

        [Fact]
        public void TheSaleOpensFromTheHudAndUnpaidGrantsNothing()
        {
            // The first session is the main tutorial's, which shows no sale: the second one does.
            StartIdle();
            // Quitting ends the first session and keeps its save, so the next StartIdle is the
            // second session.
            Application.Quit();
            StartIdle();
            Click("MainMenu/saleButtonWidgets0");
            Engine.Run(0.3f);
            Assert.True(Visible<SalePopup>());

            Click("SalePopup/buyButton");
            Engine.Run(1f);

            // The sale's purchase ends cancelled; the popup stays open, the wait popup is gone and
            // gems stay at 50.
            Assert.Contains("billing purchase com.example.game.CATS_SALE_1: cancelled", Device.Requests);
            Assert.True(Visible<SalePopup>());
            Assert.False(Visible<WaitPopup>());
            Assert.Equal(50, Gems);
        }

        [Fact]
        public void AWatchedVideoDoublesEarningsForItsTimeASkippedOnePaysNothingAndTwelveHoursLeftPayTheGemPrize()
        {
            StartIdle();
            Click("MainMenu/videoButtonAnimator");
            Engine.Run(0.3f);
            Click("MultiplyEarningsPopup/watchMoreButton");
            // A video ended unwatched closes the popup and leaves the power-up timestamp at 0, so
            // no doubling started.
            IronSource.EndVideo(false);
            Engine.Step();
            Assert.False(Visible<MultiplyEarningsPopup>());
            Assert.Equal(0, Game.model.finishVideoPowerUpTimestamp);

            Click("MainMenu/videoButtonAnimator");
            Engine.Run(0.3f);
            double multiplier = Game.farmSystem.GetEarningsMultiplier(Now);
            // Four watched videos in a row, each followed by a frame so its reward lands before
            // the next click.
            for (int k = 0; k < 4; k++)
            {
                Click("MultiplyEarningsPopup/watchMoreButton");
                IronSource.EndVideo(true);
                Engine.Step();
            }
            // After the four videos 16 hours remain on the power-up, with two seconds of slack.
            Assert.InRange(Game.model.finishVideoPowerUpTimestamp - Now, 16 * 3600 - 2, 16 * 3600);
            // The running power-up doubles the multiplier read before the videos.
            Assert.Equal(multiplier * 2, Game.farmSystem.GetEarningsMultiplier(Now), 6);

            // The claim gives 5 gems, 50 to 55; the label is waited on separately since it may
            // update a frame after the model.
            Click("MultiplyEarningsPopup/claimButton");
            RunUntil(() => Gems == 55);
            RunUntil(() => Menu.gemsLabel.text == "55");
        }

        [Fact]
        public void ABlackBirdPaysCashAndAGoldBirdsGemsComeWithAWatchedVideo()
        {
            StartIdle();
            // Gold birds are set never to pay cash, so the gold bird below must lead to the video
            // offer.
            Container.Resolve<GameStaticModel>().GetDrone("GOLD").cash_probability = 0;
            // Waits up to 60 s of game time for a black bird to appear in the pool.
            RunUntil(() => GameObject.Find("GameObjectPool/Bird_black/Body") != null, 60f);
            double money = Game.model.currentMoney;
            Tap("GameObjectPool/Bird_black/Body");
            Engine.Run(1.1f);
            // The black bird's cash is more than ten seconds of earnings.
            Assert.True(Game.model.currentMoney > money + Game.model.moneyEarnings * 10);
            Assert.True(Menu.birdGiftWidget.gameObject.activeSelf);

            RunUntil(() => GameObject.Find("GameObjectPool/Bird_gold/Body") != null, 120f);
            Tap("GameObjectPool/Bird_gold/Body");
            RunUntil(() => Visible<BirdVideoPopup>());
            Click("BirdVideoPopup/acceptButton");
            // Only the watched video grants the gold bird's gems, and the popup is closed by then.
            IronSource.EndVideo(true);
            RunUntil(() => Gems > 50);
            Assert.False(Visible<BirdVideoPopup>());
        }

        [Fact]
        public void TimeAwayPaysTheSilosEarningsOnResumeAndAtTheNextStartWithAPopupWhoseVideoDoublesThem()
        {
            StartIdle();
            // Silos earnings depend on the span alone, so 0 to 600 stands for the 600 s pause
            // below.
            double money = Game.model.currentMoney, silos = Game.farmSystem.CalculateSilosMoneyEarned(0, 600);

            Engine.Pause(600);
            Engine.Run(0.2f);
            // After the resume, money grew by the silos' 600 s within two seconds of earnings
            // either way.
            Assert.InRange(Game.model.currentMoney - money, silos - Game.model.moneyEarnings * 2, silos + Game.model.moneyEarnings * 2);

            // 7200 s away, but one silo keeps only 3600 s, so the popup shows one hour's silos
            // earnings.
            Engine.Pause(7200);
            Object.FindObjectOfType<Kernel>().Restart();
            RunUntil(() => Visible<WelcomeBackPopup>(), 30f);
            double earned = Game.farmSystem.CalculateSilosMoneyEarned(0, 3600);
            // The label contains the amount formatted by ToLongUnit.
            Assert.Contains(earned.ToLongUnit(out _), Object.FindObjectOfType<WelcomeBackPopup>().moneyEarnedLabel.text);
            money = Game.model.currentMoney;
            Click("WelcomeBackPopup/multiplyButton");
            IronSource.EndVideo(true);
            Engine.Step();
            Click("WelcomeBackPopup/continueButton");
            // After the video and continue, money rises by at least the earned amount and by at
            // most one more second of earnings.
            Assert.InRange(Game.model.currentMoney, money + earned, money + earned + Game.model.moneyEarnings);
        }

        [Fact]
        public void ATutorialThatTheTimeAwayPaysForStartsInsteadOfTheWelcomeBackPopupAndTheStartGoesOn()
        {
            StartIdle(tutorials: true);
            // Forcing the main tutorial to End lets the discover tutorial be the next to start.
            Game.mainTutorial.GetComponent<PlayMakerFSM>().SetState("End");
            // Money is half an hour's silos earnings short of the second fruit's discover price,
            // so the hour paid for the 7200 s absence makes it affordable: price − H/2 + H = price
            // + H/2.
            Game.model.currentMoney = Farm(0).staticModel.discover_prices[1] - Game.farmSystem.CalculateSilosMoneyEarned(0, 3600) / 2;
            Engine.Step();

            Engine.Pause(7200);
            Object.FindObjectOfType<Kernel>().Restart();
            // Game is null until the restarted kernel has built it, hence the null check.
            RunUntil(() => Game != null && Game.discoverTutorial.isRunning, 30f);

            // The welcome back task still completes so the start goes on, yet its popup never
            // shows.
            RunUntil(() => Object.FindObjectOfType<TaskShowWelcomeBackPopup>().isCompleted);
            Assert.False(Visible<WelcomeBackPopup>());
        }

        [Fact]
        public void TheSilosKeepTheEarningsOfTheTimeAwayUpToTheirDuration()
        {
            StartIdle();
            double perSecond = Game.farmSystem.GetBaseMoneyEarnings();

            // 100 s away pays exactly 100 seconds of base earnings.
            Assert.Equal(perSecond * 100, Game.farmSystem.CalculateSilosMoneyEarned(1000, 1100), 6);
            // 99000 s away is cut to 3600 s by the single starter silo.
            Assert.Equal(perSecond * 3600, Game.farmSystem.CalculateSilosMoneyEarned(1000, 100000), 6);
            Game.model.silos.silos = 2;
            // Two silos double the cap to 7200 s.
            Assert.Equal(perSecond * 7200, Game.farmSystem.CalculateSilosMoneyEarned(1000, 100000), 6);
        }

        [Fact]
        public void ALoginADayLaterShowsTheDailyRewardWhoseClaimGivesItsGems()
        {
            // The first session is the main tutorial's, which shows no daily reward: the second one does.
            StartIdle();
            Application.Quit();
            StartIdle();
            // A day's pause before the restart makes the daily reward due.
            Engine.Pause(24 * 3600);
            Object.FindObjectOfType<Kernel>().Restart();
            RunUntil(() => Visible<WelcomeBackPopup>(), 30f);
            // The welcome back popup comes first and has to be continued before the daily reward
            // shows.
            Click("WelcomeBackPopup/continueButton");
            RunUntil(() => Visible<DailyRewardPopup>());

            Click("DailyRewardPopup/claimButton");

            // Claiming gives 10 gems, 50 to 60.
            RunUntil(() => Gems == 60);
            RunUntil(() => !Visible<DailyRewardPopup>());
            // Exactly one daily quest is held after the claim, and it is the second day's
            // template.
            Assert.Equal("D_DAILY_2", Container.Resolve<Zaltanix.Frameworks.Quests.Warehouses.QuestsGroupsWarehouse>().Find("DAILY_QUEST").Quests.Values.Single().Template.id);
        }

        [Fact]
        public void AQuestIsCompletedByItsGoalAndItsClaimGivesItsRewardAndTheNextQuest()
        {
            StartIdle();
            // 49 plants is one short of the first quest's goal, so its claim button stays hidden.
            Farm(0).plants = 49;
            Engine.Step();
            Click("MainMenu/questButton");
            Engine.Run(0.3f);
            QuestPopup popup = Object.FindObjectOfType<QuestPopup>();
            Assert.False(popup.claimButton.gameObject.activeSelf);

            // At 50 plants the claim button shows after one frame.
            Farm(0).plants = 50;
            Engine.Step();
            Assert.True(popup.claimButton.gameObject.activeSelf);
            Click("QuestPopup/claimButton");

            // The claim gives 5 gems and makes the transport quest current.
            RunUntil(() => Gems == 55);
            Assert.Equal("Q_TRANSPORT_1", Game.model.currentQuest.Template.id);
        }

        [Fact]
        public void AfterTheQuestsAChallengeIsCompletedByItsFruitsNotifiedForThreeSecondsAndClaimed()
        {
            StartIdle();
            // Completes every quest in turn by setting both the game's progress and the local
            // quest's progress to the first goal value and claiming; the loop ends once no quest
            // is current.
            while (Game.model.currentQuest != null)
            {
                Quest quest = Game.model.currentQuest;
                Game.SetQuestProgress(Game.model.currentLocalQuest.type, quest.Template.local_goal_values[0]);
                Game.model.currentLocalQuest.progressValue = quest.Template.local_goal_values[0];
                Click("MainMenu/questButton");
                Engine.Run(0.3f);
                Click("QuestPopup/claimButton");
                // Waits for the current quest to change so the next round reads the new quest.
                RunUntil(() => Game.model.currentQuest != quest);
                Engine.Run(0.3f);
            }
            Assert.Equal("CHALLENGE_0_1", Game.model.currentChallenge.Template.id);

            // 40 plants meet the first challenge's goal, recorded under key 0 after one frame.
            Farm(0).plants = 40;
            Engine.Step();
            Assert.True(Game.model.currentLocalChallenges.ContainsKey(0));
            Assert.True(Visible<ChallengeNotificationMenu>());
            // The notification shows for three seconds; 3.5 s leaves a margin.
            Engine.Run(3.5f);
            Assert.False(Visible<ChallengeNotificationMenu>());

            double money = Game.model.currentMoney;
            Click("MainMenu/questButton");
            Engine.Run(0.3f);
            ChallengeWidget widget = Object.FindObjectOfType<ChallengeWidget>();
            Assert.True(widget.claimButton.gameObject.activeSelf);
            Pointer.Click(widget.claimButton.gameObject);
            Object.FindObjectOfType<ChallengesPopup>().HideNow(); // closed before the answer
            // The challenge leaves the local list when the server answers, even with its popup
            // closed, and pays at least 1000 money.
            RunUntil(() => !Game.model.currentLocalChallenges.ContainsKey(0));
            Assert.True(Game.model.currentMoney >= money + 1000);
        }
    }
}
