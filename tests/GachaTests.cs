/*
 * Checks the gacha spin flow end to end. Each test resolves GachaSpinSystem from the scene's
 * container, starts a spin by id, and steps the scene until the success or failure callback fires.
 * The first test also listens on the global message bus to pin the order of the success event and
 * the prize callback.
 */
using System.Linq;
using Xunit;
using zaltanix.coreserver.calls.gachas;
using zaltanix.coreserver.gachas;
using zaltanix.gacha;
using Zaltanix.Kernel;

namespace Game.Tests
{
    public class GachaTests : SceneTest
    {
        public GachaTests() : base("TestGacha")
        {
            Register();
        }

        [Fact]
        public void SpinGivesPrizesDrawnFromTheSpinAndTellsTheBusBeforeSuccess()
        {
            int gold = Amount("gold"), gems = Amount("gems");
            bool eventFirst = false;
            GachaPrizesModel[] prizes = null;
            // The handler records true only if the event arrives while prizes is still null, that
            // is, before LaunchSpin's success callback has run.
            container.Resolve<IMessageBusGlobalSubscriber>().Subscribe<EventGachaCallSuccessful>(e => eventFirst = prizes == null);

            container.Resolve<GachaSpinSystem>().LaunchSpin("TEST_SPIN1", p => prizes = p, code => Assert.Fail("error " + code));
            RunUntil(() => prizes != null);

            Assert.True(eventFirst);
            Assert.Equal("gold", prizes[0].json);
            Assert.All(prizes, p => Assert.Equal(GachaType.RESOURCES, p.Type));
            Assert.Subset(new[] { "gold", "gems" }.ToHashSet(), prizes.Select(p => p.json).ToHashSet());
            // Gold always rises by exactly 100, while gems rise by the sum of any gems prizes
            // drawn, which may be none.
            Assert.Equal(gold + 100, Amount("gold"));
            Assert.Equal(gems + prizes.Where(p => p.json == "gems").Sum(p => p.value), Amount("gems"));
        }

        [Fact]
        public void UnknownSpinReachesTheFailurePathWithTheErrorCode()
        {
            int? error = null;

            container.Resolve<GachaSpinSystem>().LaunchSpin("NO_SUCH_SPIN", p => Assert.Fail("spun"), code => error = code);
            RunUntil(() => error != null);

            Assert.Equal(104, error);
        }
    }
}
