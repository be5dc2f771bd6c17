using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Frameworks.Assertion.Systems
{
    /// <summary>Reports a failed (or, in the OnTrue mode, a passed) check's message through the error log.</summary>
    public class AssertionSystem : IAssertionSystem
    {
        public bool IsEqual<T>(T expected, T actual, string message, EErrorMode mode)
        {
            return Report(EqualityComparer<T>.Default.Equals(expected, actual), message, mode);
        }

        public bool IsNotEqual<T>(T expected, T actual, string message, EErrorMode mode)
        {
            return Report(!EqualityComparer<T>.Default.Equals(expected, actual), message, mode);
        }

        public bool IsTrue(bool condition, string message, EErrorMode mode)
        {
            return Report(condition, message, mode);
        }

        public bool IsFalse(bool condition, string message, EErrorMode mode)
        {
            return Report(!condition, message, mode);
        }

        private static bool Report(bool result, string message, EErrorMode mode)
        {
            if (result == (mode == EErrorMode.OnTrue))
            {
                Debug.LogError("Assertion: " + message);
            }
            return result;
        }
    }
}
