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
            _container = Scenes.LoadTestScene("TestWebEngine");
        }

        private CallBase Call(CallBase call, out bool succeeded)
        {
            CallBase answered = null;
            bool ok = false;
            call.Call(reply => { ok = true; answered = reply; }, reply => answered = reply);
            RunUntil(() => answered != null);
            succeeded = ok;
            return answered;
        }

        private void Register()
        {
            CallUserRegister register = _container.Resolve<CallUserRegister>();
            register.device = "TEST DEVICE";
            Call(register, out bool registered);
            Assert.True(registered);
        }

        [Fact]
        public void LoginWithNoStaticDataGetsEverySection()
        {
            Register();
            IGameStaticModel gameData = _container.Resolve<IGameStaticModel>();
            gameData.Clear();
            Assert.Empty(gameData.InApps);

            Call(_container.Resolve<CallUserLogin>(), out bool loggedIn);

            Assert.True(loggedIn);
            Assert.NotEmpty(gameData.InApps);
            Assert.NotEmpty(gameData.InGames);
        }

        [Fact]
        public void RefusedCallRunsFailureWithTheServersErrorCode()
        {
            Register();
            UserController user = _container.Resolve<UserController>();
            int gems = user.GetResourceAmount("gems");
            CallUserConvertResource convert = _container.Resolve<CallUserConvertResource>();
            convert.resource = "gold";
            convert.amount = 100000000;

            CallBase reply = Call(convert, out bool converted);

            Assert.False(converted);
            Assert.Equal(102, reply.errorCode);
            Assert.Equal(gems, user.GetResourceAmount("gems"));
        }

        [Fact]
        public void UnreachableServerRunsFailureWithConnectionError()
        {
            _container.Resolve<CoreServerSettings>().serverUrl = "http://127.0.0.1:" + GameServer.Server.FreePort() + "/";

            CallBase reply = Call(_container.Resolve<CallEcho>(), out bool echoed);

            Assert.False(echoed);
            Assert.Equal(ErrorCodes.ConnectionError, reply.errorCode);
        }
    }
}
