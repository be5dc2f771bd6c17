/*
 * UI button handlers that call an injected assertion system with equal and unequal integers, null
 * and non-null references, and boolean conditions. Each call also passes a message and an error
 * mode. Zenject fills the system field, so a click before injection would hit a null field.
 */
using Zaltanix.Frameworks.Assertion.Systems;
using UnityEngine;
using Zenject;

public class TestAssertions : MonoBehaviour
{
    [Inject] private IAssertionSystem _assertionSystem;

    public void OnAssertButton01Clicked()
    {
        _assertionSystem.IsEqual(0, 0, "Not equal values", EErrorMode.OnFalse);
    }

    public void OnAssertButton02Clicked()
    {
        // The values differ, so the equality condition passed to IsEqual does not hold.
        _assertionSystem.IsEqual(0, 1, "Not equal values", EErrorMode.OnFalse);
    }

    public void OnAssertButton03Clicked()
    {
        // Equal values are passed to IsNotEqual, so the inequality condition does not hold.
        _assertionSystem.IsNotEqual(4, 4, "It is equal.", EErrorMode.OnFalse);
    }

    public void OnAssertButton04Clicked()
    {
        var cut = new DummyClass();
        // A new instance is compared for equality with null, so the condition does not hold.
        _assertionSystem.IsEqual(null, cut, "It is not null.", EErrorMode.OnFalse);
    }

    public void OnAssertButton05Clicked()
    {
        DummyClass cut = null;
        _assertionSystem.IsNotEqual(null, cut, "It is null.", EErrorMode.OnFalse);
    }

    public void OnAssertButton06Clicked()
    {
        DummyClass cut = null;
        _assertionSystem.IsEqual(null, cut, "Class is null.", EErrorMode.OnTrue);

        cut = new DummyClass();
        // IsNotEqual returns a bool that gates the log; here null and a new instance differ.
        if (_assertionSystem.IsNotEqual(null, cut, "Class is not null", EErrorMode.OnTrue))
        {
            Debug.Log("OK");
        }

        _assertionSystem.IsTrue(cut != null, "Class is null", EErrorMode.OnFalse);

        bool condition = false;
        if (_assertionSystem.IsFalse(condition, "Is not true", EErrorMode.OnTrue))
        {
            Debug.Log("OK");
        }
    }

    /// <summary>
    /// Empty type used only to supply reference values for the null comparisons.
    /// </summary>
    private class DummyClass
    {
        // do nothing
    }
}
