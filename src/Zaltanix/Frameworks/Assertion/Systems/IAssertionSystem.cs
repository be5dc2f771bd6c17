namespace Zaltanix.Frameworks.Assertion.Systems
{
    /// <summary>Checks that report a message as an error when their result is the one the mode names; each returns its result.</summary>
    public interface IAssertionSystem
    {
        bool IsEqual<T>(T expected, T actual, string message, EErrorMode mode);

        bool IsNotEqual<T>(T expected, T actual, string message, EErrorMode mode);

        bool IsTrue(bool condition, string message, EErrorMode mode);

        bool IsFalse(bool condition, string message, EErrorMode mode);
    }
}
