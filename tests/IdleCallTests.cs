/*
 * Sends the idle game's server calls for a fresh player and checks both the answer and the
 * balances that follow. Each test resolves a call from the container, fills its fields, sends it
 * through Send, and reads gems or premium levels back. The constructor's StartIdle runs before
 * every test, so each one starts from the same balance and an empty premium list.
 */
using Xunit;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.idlecats;

namespace Game.Tests
{
    /// <summary>The idle game's calls as the server stand-in answers them, for a new player of the idle game (50 gems).</summary>
    public class IdleCallTests : IdleGameTest
    {
        public IdleCallTests()
        {
            StartIdle();
        }

        private static int Gems => Container.Resolve<UserController>().GetResourceAmount("gems");

        private static T Call<T>() where T : CallBase => Container.Resolve<T>();

        /// <summary>
        /// Gives level 0 when the local player's model has no entry for that id, so a research
        /// never bought reads as level 0 rather than failing.
        /// </summary>
        private static int PremiumLevel(string id) =>
            Container.Resolve<GameDynamicModel>("localplayer").premiumResearches.TryGetValue(id, out ResearchDynamicModel research) ? research.level : 0;

        [Fact]
        public void APremiumLevelIsPaidInGemsAtItsPriceForTheLevel()
        {
            CallLevelUpPremium call = Call<CallLevelUpPremium>();
            call.templateId = "GOLDEN_GLOVES";
            Send(call, out bool succeeded);

            Assert.True(succeeded);
            // 50 gems less the first level's price leave 30, so GOLDEN_GLOVES costs 20 at level 1.
            Assert.Equal(30, Gems);
            Assert.Equal(1, PremiumLevel("GOLDEN_GLOVES"));
        }

        [Fact]
        public void APremiumLevelDearerThanTheGemsIsRefused()
        {
            CallLevelUpPremium call = Call<CallLevelUpPremium>();
            call.templateId = "TWIN_TAP";
            Send(call, out bool succeeded);

            Assert.False(succeeded);
            // A refused call leaves the gems at the starting 50 and adds no level.
            Assert.Equal(50, Gems);
            Assert.Equal(0, PremiumLevel("TWIN_TAP"));
        }

        [Fact]
        public void TheServerGivesBackTheSaveItKept()
        {
            SaveSystem saves = Container.Resolve<SaveSystem>();
            UserModel user = Container.Resolve<UserModel>("localplayer");
            RunUntil(() => user.data_saved_time > 0);   // the starter save that the splash sent
            // Clearing the time makes the next wait end only when the save below has reached the
            // server, not on the starter save's timestamp.
            user.data_saved_time = 0;
            Game.model.currentMoney = 1234;
            saves.Save();
            RunUntil(() => user.data_saved_time > 0);

            SaveModel loaded = null;
            // ServerLoad reads the server's copy, so money of 1234 shows that the save sent above
            // was kept there.
            saves.ServerLoad(save => loaded = save, error => Assert.Fail("error " + error));
            RunUntil(() => loaded != null);
            Assert.Equal(1234, loaded.money);
        }

        [Fact]
        public void AVideoPrizeIsGivenOnceAWait()
        {
            Send(Call<CallClaimVideoPrize>(), out bool first);
            // The second claim comes straight after the first, before any wait can pass.
            Send(Call<CallClaimVideoPrize>(), out bool second);

            Assert.True(first);
            Assert.False(second);
            // Only the first claim pays, raising 50 gems to 55.
            Assert.Equal(55, Gems);
        }

        [Fact]
        public void AGoldBirdsGemsAreGivenOnceClaimed()
        {
            // Send returns the call, whose prizeGems the answer filled in, so the expected balance
            // follows the prize actually drawn.
            CallDroneKill kill = (CallDroneKill)Send(Call<CallDroneKill>(), out bool killed);
            Send(Call<CallDroneClaim>(), out bool claimed);
            // A second claim of the same bird is refused and pays nothing more.
            Send(Call<CallDroneClaim>(), out bool again);

            Assert.True(killed && claimed);
            Assert.False(again);
            Assert.Equal(50 + kill.prizeGems, Gems);
        }

        [Fact]
        public void ABoosterTheUserLacksIsNotConsumed()
        {
            CallConsumeBoost call = Call<CallConsumeBoost>();
            call.boostId = "BOLT_2";
            Send(call, out bool succeeded);

            Assert.False(succeeded);
        }
    }
}
