namespace Zaltanix.Frameworks.Assertion.Systems
{
    /// <summary>When an assertion reports its message: when its check is false, or when it is true.</summary>
    public enum EErrorMode
    {
        OnFalse,
        OnTrue,
    }
}
