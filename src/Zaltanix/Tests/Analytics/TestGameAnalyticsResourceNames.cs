/*
 * Test subclass that checks GameAnalytics resource id rules. SetupData fills three names, and
 * DoTest asserts that IsValidResourceId accepts each one. It then checks that
 * GenerateValidResourceId turns characters_currency into characterscurrency, and CleanData only
 * defers to the base. The injected provider field is never read, since both checks use static
 * methods.
 */
using Zaltanix.Core.Analytics;
using System.Collections.Generic;
using Zenject;
using static IntegrationTest;

namespace Zaltanix.Tests.Analytics
{
    [DynamicTestAttribute("TestAnalyticsController")]
    public class TestGameAnalyticsResourceNames : Test
    {
        [Inject] private GameAnalyticsProvider _gameAnalyticsProvider;
        private List<string> _resourceNames;

        protected override void SetupData()
        {
            _resourceNames = new List<string>() { "materials", "supplies", "gems" };
        }

        protected override void DoTest()
        {
            // Each name is checked separately, so the assert message names the one that was
            // rejected.
            foreach (var resourceName in _resourceNames)
            {
                bool isValidName = GameAnalyticsProvider.IsValidResourceId(resourceName);
                IntegrationTest.Assert(isValidName, $"Resource name {resourceName} is invalid for GameAnalytics");
            }

            string invalidResourceName = "characters_currency";
            string resourceName2 = GameAnalyticsProvider.GenerateValidResourceId(invalidResourceName);
            // The expected result is the input with its underscore removed; this assert carries no
            // message.
            IntegrationTest.Assert(resourceName2 == "characterscurrency");

            IntegrationTest.Pass();
        }

        protected override void CleanData()
        {
            base.CleanData();
        }
    }
}
