using System;
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityTest;
using Xunit;

namespace Game.Tests
{
    /// <summary>The first commit's test components, each run through the player's scene builder.</summary>
    public class IntegrationTests : PlayerTest
    {
        /// <summary>TestInAppCall needs a purchase that the store stand-in paid for: it has its own cases (PurchaseTests).</summary>
        public static IEnumerable<object[]> DynamicTests() =>
            Scenes.TestScenes.SelectMany(Scenes.Tests).Where(t => t.Name != "TestInAppCall").Select(t => new object[] { t.Name });

        [Theory]
        [MemberData(nameof(DynamicTests))]
        public void DynamicTestPasses(string name)
        {
            Type test = Scenes.GameAssembly.GetTypes().Single(t => t.Name == name);
            TestResult result = Scenes.RunTest(test);
            Assert.True(result.passed, result.ToString());
        }
    }
}
