using Player;
using Xunit;
using Zenject;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;

namespace Game.Tests
{
    /// <summary>A test in one of the test scenes, as its tests find it: a guest registers, and each call is answered by running frames.</summary>
    public abstract class SceneTest : PlayerTest
    {
        protected readonly DiContainer container;

        protected SceneTest(string scene)
        {
            container = Scenes.LoadTestScene(scene);
        }

        /// <summary>Registers through the register factory that the scene's tests inject, so that the scene's own models are filled.</summary>
        protected void Register()
        {
            CallUserRegister register = container.Resolve<CallUserRegister.Factory>().Create();
            register.device = "TEST DEVICE";
            Assert.True(Answer(register));
        }

        protected bool Answer(CallBase call)
        {
            Send(call, out bool succeeded);
            return succeeded;
        }

        protected int Amount(string resource) => container.Resolve<UserController>().GetResourceAmount(resource);

        protected void ServerUnreachable()
        {
            container.Resolve<CoreServerSettings>().serverUrl = "http://127.0.0.1:" + GameServer.Server.FreePort() + "/";
        }
    }
}
