using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;
using Zenject;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs each test with PlayerPrefs in a temporary folder of its own, against the game server
    /// stand-in, started once in this process on a free port.
    /// </summary>
    public abstract class PlayerTest : IDisposable
    {
        /// <summary>The template game's data, which the server stand-in serves.</summary>
        protected static readonly string TemplateData = Path.Combine(UnityEngine.Application.dataPath, "Resources", "Data", "TemplateGame.json");

        private static readonly GameServer.Server Server = StartServer();
        private readonly string _persistent = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected PlayerTest()
        {
            Environment.SetEnvironmentVariable("STANDIN_PERSISTENT_DATA_PATH", _persistent);
            Environment.SetEnvironmentVariable("STANDIN_STORE_PATH", Path.Combine(_persistent, "store"));
            Player.Scenes.ServerUrl = Server.Url;
            Engine.Reset();
        }

        private static GameServer.Server StartServer()
        {
            return GameServer.Server.Start(GameServer.Server.FreePort(), TemplateData);
        }

        /// <summary>Sends a call and runs frames until it is answered; succeeded says which callback ran.</summary>
        protected static CallBase Send(CallBase call, out bool succeeded)
        {
            CallBase answered = null;
            bool ok = false;
            call.Call(reply => { ok = true; answered = reply; }, reply => answered = reply);
            RunUntil(() => answered != null);
            succeeded = ok;
            return answered;
        }

        /// <summary>Loads a test scene and registers a new guest in it; gives the scene's container.</summary>
        protected static DiContainer RegisteredGuest(string scene)
        {
            DiContainer container = Player.Scenes.LoadTestScene(scene);
            CallUserRegister register = container.Resolve<CallUserRegister>();
            register.device = "TEST DEVICE";
            Send(register, out bool registered);
            Assert.True(registered);
            return container;
        }

        /// <summary>Runs frames until the condition holds, for at most the given seconds of game time.</summary>
        protected static void RunUntil(Func<bool> condition, float seconds = 10f)
        {
            for (float waited = 0; waited < seconds && !condition(); waited += Engine.FrameTime) Engine.Step();
            Assert.True(condition(), "timed out");
        }

        public void Dispose()
        {
            Engine.Reset();
            if (Directory.Exists(_persistent)) Directory.Delete(_persistent, true);
        }
    }
}
