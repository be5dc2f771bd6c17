// Stand-in for Unity Test Tools' IntegrationTest (Pass, Fail, Assert, [DynamicTest], [Timeout]) and
// its runner: each test component runs in a fresh load of its scene until it passes, fails, throws
// an exception or runs out of game time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

public static class IntegrationTest
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DynamicTestAttribute : Attribute
    {
        public string sceneName { get; }
        public DynamicTestAttribute(string sceneName) { this.sceneName = sceneName; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TimeoutAttribute : Attribute
    {
        public float timeout { get; }
        public TimeoutAttribute(float seconds) { timeout = seconds; }
    }

    internal static bool? passed;
    internal static string reason;

    static void Finish(bool pass, string why)
    {
        if (passed != null) return;
        passed = pass;
        reason = why;
    }

    public static void Pass() => Finish(true, null);

    public static void Fail() => Finish(false, "failed");

    public static void Fail(string reason) => Finish(false, reason);

    public static void Assert(bool condition) => Assert(condition, "assertion failed");

    public static void Assert(bool condition, string message)
    {
        if (!condition) Fail(message);
    }
}

namespace UnityTest
{
    public sealed class TestResult
    {
        public string name;
        public bool passed;
        public string reason;

        public override string ToString() => passed ? "PASS " + name : "FAIL " + name + ": " + reason;
    }

    public static class IntegrationTestRunner
    {
        /// <summary>Unity Test Tools' timeout when a test names none.</summary>
        public const float DefaultTimeout = 5f;

        /// <summary>The test components that a [DynamicTest] adds to a scene.</summary>
        public static List<Type> DynamicTests(string sceneName, Assembly assembly) =>
            assembly.GetTypes().Where(t => t.GetCustomAttribute<IntegrationTest.DynamicTestAttribute>()?.sceneName == sceneName)
                .OrderBy(t => t.Name, StringComparer.Ordinal).ToList();

        /// <summary>
        /// Loads the scene afresh, adds the test component to it (a placed test is already in its
        /// scene, with the timeout set on it there), and runs frames until the test ends.
        /// </summary>
        public static TestResult Run(Type test, string sceneName, float? placedTimeout = null)
        {
            IntegrationTest.passed = null;
            IntegrationTest.reason = null;
            Application.LogCallback onLog = (text, stack, type) =>
            {
                if (type == LogType.Exception) IntegrationTest.Fail(text);
            };
            Application.logMessageReceived += onLog;
            try
            {
                Engine.LoadSceneNow(sceneName);
                if (placedTimeout == null) new GameObject(test.Name).AddComponent(test);
                float timeout = placedTimeout ?? test.GetCustomAttribute<IntegrationTest.TimeoutAttribute>()?.timeout ?? DefaultTimeout;
                float end = Time.unscaledTime + timeout;
                while (IntegrationTest.passed == null && Time.unscaledTime < end && !Engine.QuitRequested) Engine.Step();
            }
            catch (Exception e)
            {
                IntegrationTest.Fail(e.GetType().Name + ": " + e.Message);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
            return new TestResult
            {
                name = test.Name,
                passed = IntegrationTest.passed == true,
                reason = IntegrationTest.passed == null ? "timed out" : IntegrationTest.reason,
            };
        }
    }
}
