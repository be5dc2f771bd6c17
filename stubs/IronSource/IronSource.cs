// Stand-in for the IronSource ads SDK: the integration check is recorded (UnityEngine.StandIn.Device).
using UnityEngine.StandIn;

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    public void validateIntegration() => Device.Record("IronSource validateIntegration");
}
