/*
 * Startup task that completes as soon as it starts.
 */
using zaltanix.taskmanager;
using UnityEngine;

namespace Zaltanix.Game.Scripts.Task
{
    public class TaskTestIronsourceIntegration : zaltanix.taskmanager.Task
    {
        protected override void DoStart()
        {
            Complete();
        }

        /// <summary>
        /// The Conditional attributes make the compiler drop calls to this method unless
        /// UNITY_EDITOR or DEVELOPMENT_BUILD is defined, so the logging and validateIntegration run
        /// only in those builds.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        private void PerformIntegrationTest()
        {
            Debug.Log("#Videos# Ironsource integration test started.");
            IronSource.Agent.validateIntegration();
            Debug.Log("#Videos# Ironsource integration test finished.");
        }
    }
}
