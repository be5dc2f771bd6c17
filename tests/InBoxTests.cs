/*
 * Tests the core inbox system against the TestInBox scene's two messages, claiming them through
 * the system's callbacks and checking resources, items and the message list.
 */
using System.Linq;
using Xunit;
using zaltanix.corebase;
using zaltanix.coreserver.calls.inbox;
using Zaltanix.Core.Game.Base.Systems;

namespace Game.Tests
{
    public class InBoxTests : SceneTest
    {
        private readonly CoreInBoxSystem _inbox;

        public InBoxTests() : base("TestInBox")
        {
            Register();
            _inbox = container.Resolve<CoreInBoxSystem>();
        }

        /// <summary>
        /// Claims a message, runs frames until either callback fires, then returns which one fired
        /// and hands back the call it received.
        /// </summary>
        private bool Claim(string id, out CallInBoxClaim call)
        {
            bool? claimed = null;
            CallInBoxClaim answered = null;
            _inbox.Claim(id, c => { claimed = true; answered = c; }, c => { claimed = false; answered = c; });
            RunUntil(() => claimed != null);
            call = answered;
            return claimed.Value;
        }

        [Fact]
        public void SortedIdsPutTheMessageThatExpiresFirstFirst()
        {
            Assert.Equal(new[] { "WELCOME", "LAUNCH_GIFT" }, _inbox.GetMessagesIds());
            // Sorting puts LAUNCH_GIFT first because it expires first.
            Assert.Equal(new[] { "LAUNCH_GIFT", "WELCOME" }, _inbox.GetSortedMessagesIds());
        }

        [Fact]
        public void ClaimGivesTheLootAndRemovesTheMessage()
        {
            int gold = Amount("gold"), gems = Amount("gems");

            Assert.True(Claim("WELCOME", out _));

            Assert.Equal(gold + 500, Amount("gold"));
            Assert.Equal(gems + 5, Amount("gems"));
            Assert.Null(_inbox.GetMessage("WELCOME"));
            Assert.Equal(1, _inbox.GetMessageCount());
        }

        [Fact]
        public void ClaimOfItemLootAddsTheItemToThePlayersItems()
        {
            IGameDynamicModel model = container.Resolve<IGameDynamicModel>("localplayer");
            int items = model.Items.Count(id => model.GetItem(id).templateId == "ITEM_2");

            Assert.True(Claim("LAUNCH_GIFT", out _));

            Assert.Equal(items + 1, model.Items.Count(id => model.GetItem(id).templateId == "ITEM_2"));
        }

        [Fact]
        public void ClaimOfAMessageNotHeldReachesTheFailurePath()
        {
            Assert.False(Claim("NO_SUCH_MESSAGE", out CallInBoxClaim call));

            // The failure carries error code 104 and leaves both messages in place.
            Assert.Equal(104, call.errorCode);
            Assert.Equal(2, _inbox.GetMessageCount());
        }
    }
}
