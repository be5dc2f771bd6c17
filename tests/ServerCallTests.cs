/*
 * Sends server calls as a registered guest of the TestWebEngine scene and checks both callback
 * paths. A refused call carries the server's error code, and an unreachable server gives
 * ConnectionError. The constructor registers a fresh guest before each test.
 */
using Player;
using Xunit;
using Zenject;
using zaltanix;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;

namespace Game.Tests
{
    public class ServerCallTests : PlayerTest
    {
        private readonly DiContainer _container;

        public ServerCallTests()
        {
            _container = RegisteredGuest("TestWebEngine");
        }

        [Fact]
        public void LoginWithNoStaticDataGetsEverySection()
        {
            IGameStaticModel gameData = _container.Resolve<IGameStaticModel>();
            // Clearing the static model lets the login show that it fetches every section again.
            gameData.Clear();
            Assert.Empty(gameData.InApps);

            Send(_container.Resolve<CallUserLogin>(), out bool loggedIn);

            Assert.True(loggedIn);
            Assert.NotEmpty(gameData.InApps);
            Assert.NotEmpty(gameData.InGames);
        }

        [Fact]
        public void RefusedCallRunsFailureWithTheServersErrorCode()
        {
            UserController user = _container.Resolve<UserController>();
            int gems = user.GetResourceAmount("gems");
            CallUserConvertResource convert = _container.Resolve<CallUserConvertResource>();
            convert.resource = "gold";
            // The server refuses this conversion with code 102, and the gems stay as they were.
            convert.amount = 100000000;

            CallBase reply = Send(convert, out bool converted);

            Assert.False(converted);
            Assert.Equal(102, reply.errorCode);
            Assert.Equal(gems, user.GetResourceAmount("gems"));
        }

        [Fact]
        public void UnreachableServerRunsFailureWithConnectionError()
        {
            // FreePort gives a port no server listens on, so the echo call cannot connect.
            _container.Resolve<CoreServerSettings>().serverUrl = "http://127.0.0.1:" + GameServer.Server.FreePort() + "/";

            CallBase reply = Send(_container.Resolve<CallEcho>(), out bool echoed);

            Assert.False(echoed);
            Assert.Equal(ErrorCodes.ConnectionError, reply.errorCode);
        }
    }
}
