/*
 * Runs in-app and in-game purchases end to end in the TestWebEngine scene. BillingService decides
 * whether a store purchase counts as paid. Most tests register a player, note a resource amount,
 * and buy through InAppSystem, InGameSystem or a direct server call. They then wait with RunUntil
 * for the asynchronous answer and compare the amount afterwards. BillingService.SetPays is static,
 * so Dispose turns paying off again and a paid store cannot carry over into later tests.
 */
using System;
using System.Linq;
using Billing;
using Player;
using UnityEngine.StandIn;
using UnityTest;
using Xunit;
using zaltanix;
using zaltanix.corebase;
using zaltanix.coreserver.calls.inapp;
using zaltanix.coreserver.calls.user;
using zaltanix.inapp;
using Zaltanix.Kernel;

namespace Game.Tests
{
    /// <summary>In-app purchases over the billing stand-in, and in-game purchases paid in resources.</summary>
    public class PurchaseTests : SceneTest, IDisposable
    {
        /// <summary>
        /// Store product id of test_inapp; the device request log and the pending-receipt lookup
        /// are both keyed by it.
        /// </summary>
        private const string TestInAppSku = "com.example.template.test_inapp";
        /// <summary>
        /// Error code the server gives both for a second claim of an already delivered purchase and
        /// for a receipt the store never issued.
        /// </summary>
        private const int NotPaid = 105;

        public PurchaseTests() : base("TestWebEngine")
        {
        }

        /// <summary>
        /// xUnit calls this after each test; the static paying flag is reset before the scene's own
        /// Dispose runs.
        /// </summary>
        void IDisposable.Dispose()
        {
            BillingService.SetPays(false);
            Dispose();
        }

        /// <summary>
        /// Read from the static model each time it is used.
        /// </summary>
        private InAppStaticModel TestInApp => container.Resolve<IGameStaticModel>().GetInApp("test_inapp");

        /// <summary>
        /// Starts a purchase through InAppSystem and pumps the engine until the callback hands back
        /// the server call. Its result and errorCode tell which path the purchase took.
        /// </summary>
        private CallInApp BuyTestInApp()
        {
            CallInApp answered = null;
            container.Resolve<InAppSystem>().Purchase(TestInApp, "Shop", call => answered = call);
            RunUntil(() => answered != null);
            return answered;
        }

        [Fact]
        public void PurchaseWithTheStoreAsItIsEndsUnpaidAndGrantsNothing()
        {
            Register();
            int gems = Amount("gems");
            // The cast to IInAppSystem picks the overload that reports a PURCHASE_RESULT. With
            // paying off, the store cancels, so no gems are added and no receipt is left pending.
            PURCHASE_RESULT? result = null;

            ((IInAppSystem)container.Resolve<InAppSystem>()).Purchase(TestInApp, "STANDARD", r => result = r);
            RunUntil(() => result != null);

            Assert.Equal(PURCHASE_RESULT.CANCEL, result);
            Assert.Equal(gems, Amount("gems"));
            Assert.Contains("billing purchase " + TestInAppSku + ": cancelled", Device.Requests);
            Assert.Null(container.Resolve<INativeInAppSystem>().PendingReceipt(TestInAppSku));
        }

        [Fact]
        public void PaidPurchaseIsDeliveredOnceWithAValidTransactionId()
        {
            Register();
            int gems = Amount("gems");
            // With paying on, the purchase answers with result 1 and adds the 10 gems of
            // test_inapp.
            BillingService.SetPays(true);

            CallInApp call = BuyTestInApp();

            Assert.Equal(1, call.result);
            Assert.Equal(PURCHASE_RESULT.SUCCESS, container.Resolve<IInAppSystem>().LastPurchaseResult);
            Assert.Equal(gems + 10, Amount("gems"));
            // CallTestTid asks the server about the returned transaction id; both the call and its
            // v flag must come back true.
            CallTestTid test = container.Resolve<CallTestTid>();
            test.tid = call.tid;
            Assert.True(Answer(test) && test.v);

            // The purchase was already delivered, so claiming it again is refused and the gems
            // stay at gems + 10.
            CallClaimInapp again = container.Resolve<CallClaimInapp>();
            again.inApp = "test_inapp";
            Assert.False(Answer(again));
            Assert.Equal(NotPaid, again.errorCode);
            Assert.Equal(gems + 10, Amount("gems"));
        }

        [Fact]
        public void ReceiptThatTheStoreNeverGaveIsRefused()
        {
            Register();
            int gems = Amount("gems");
            // Sends the purchase straight to the server, bypassing InAppSystem and the store, with
            // a receipt the store never issued.
            CallInApp call = container.Resolve<CallInApp>();
            call.inApp = "test_inapp";
            call.receipt = "0123456789abcdef0123456789abcdef";

            Assert.False(Answer(call));
            Assert.Equal(NotPaid, call.errorCode);
            Assert.Equal(gems, Amount("gems"));
        }

        [Fact]
        public void FailedCallReachesThePurchasesFailurePathAndThePaidPurchaseWaitsToBeClaimed()
        {
            Register();
            int gems = Amount("gems");
            BillingService.SetPays(true);
            // Kept so that the claim below can reach the server again after ServerUnreachable.
            string serverUrl = container.Resolve<zaltanix.coreserver.CoreServerSettings>().serverUrl;
            ServerUnreachable();

            CallInApp call = BuyTestInApp();

            // Result 2 together with ConnectionError is the failure path. The store still paid, so
            // no gems are added yet and the purchase stays open for a claim.
            Assert.Equal(2, call.result);
            Assert.Equal(ErrorCodes.ConnectionError, call.errorCode);
            Assert.Equal(PURCHASE_RESULT.ERROR, container.Resolve<IInAppSystem>().LastPurchaseResult);
            Assert.Equal(gems, Amount("gems"));

            // With the address restored, claiming test_inapp delivers the paid purchase once,
            // adding its 10 gems.
            container.Resolve<zaltanix.coreserver.CoreServerSettings>().serverUrl = serverUrl;
            CallClaimInapp claim = container.Resolve<CallClaimInapp>();
            claim.inApp = "test_inapp";
            Assert.True(Answer(claim));
            Assert.Equal(gems + 10, Amount("gems"));
        }

        [Fact]
        public void StoreProductsLoadOnLoginAndTheStandInListsNone()
        {
            Register();
            INativeInAppSystem store = container.Resolve<INativeInAppSystem>();
            // Store products load only after a LoginOkEvent on the global message bus. The store
            // then lists the test sku but no native products.
            Assert.False(store.areNativeInAppsLoaded);

            container.Resolve<IMessageBusGlobalSubscriber>().Notify(new LoginOkEvent());
            RunUntil(() => store.areNativeInAppsLoaded);

            Assert.Equal(new[] { TestInAppSku }, store.Skus.ToArray());
            Assert.Empty(store.nativeInApps);
        }

        [Fact]
        public void InGamePurchaseIsPaidInResources()
        {
            Register();
            // test_ingame costs 5 gems and gives 10000 gold, as the asserts below check.
            int gems = Amount("gems"), gold = Amount("gold");
            CallInGame answered = null;

            container.Resolve<InGameSystem>().Purchase(container.Resolve<IGameStaticModel>().GetInGame("test_ingame"), "BoosterShop", call => answered = call);
            RunUntil(() => answered != null);

            Assert.Equal(1, answered.result);
            Assert.Equal(gems - 5, Amount("gems"));
            Assert.Equal(gold + 10000, Amount("gold"));
        }

        [Fact]
        public void InGamePurchaseTheUserCannotPayReachesTheFailurePath()
        {
            Register();
            // The amount is scaled from the current gems so that the conversion spends every gem;
            // the failed purchase below depends on that.
            CallUserConvertResource spendAllGems = container.Resolve<CallUserConvertResource>();
            spendAllGems.resource = "gold";
            spendAllGems.amount = Amount("gems") * 1000;
            Assert.True(Answer(spendAllGems));
            int gold = Amount("gold");
            PURCHASE_RESULT? result = null;

            ((IInGameSystem)container.Resolve<InGameSystem>()).Purchase(container.Resolve<IGameStaticModel>().GetInGame("test_ingame"), "Editor", r => result = r);
            RunUntil(() => result != null);

            Assert.Equal(PURCHASE_RESULT.ERROR, result);
            Assert.Equal(gold, Amount("gold"));
        }

        [Fact]
        public void TestInAppCallPassesForAPurchaseThatTheStorePaidFor()
        {
            // One purchase is paid directly through BillingService, then paying is turned off
            // again before the scene test runs.
            BillingService.SetPays(true);
            BillingPurchase purchase = null;
            BillingService.Purchase(TestInAppSku, p => purchase = p);
            RunUntil(() => purchase != null);
            BillingService.SetPays(false);

            TestResult result = Scenes.RunTest(typeof(TestInAppCall));

            Assert.True(result.passed, result.ToString());
        }

        [Fact]
        public void TestInAppCallFailsWhileTheStoreIsUnpaid()
        {
            // With no paid purchase behind it, the scene test fails with this reason text.
            TestResult result = Scenes.RunTest(typeof(TestInAppCall));

            Assert.False(result.passed);
            Assert.Equal("Error en la llamada de InApp", result.reason);
        }
    }
}
