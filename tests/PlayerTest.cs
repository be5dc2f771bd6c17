using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Runs each test with PlayerPrefs in a temporary folder of its own.</summary>
    public abstract class PlayerTest : IDisposable
    {
        private readonly string _persistent = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected PlayerTest()
        {
            Environment.SetEnvironmentVariable("STANDIN_PERSISTENT_DATA_PATH", _persistent);
            UnityEngine.StandIn.Engine.Reset();
        }

        public void Dispose()
        {
            UnityEngine.StandIn.Engine.Reset();
            if (Directory.Exists(_persistent)) Directory.Delete(_persistent, true);
        }
    }
}
