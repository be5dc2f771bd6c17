namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    /// <summary>The units a readable time or a cronometer is written in, from the smallest to the largest.</summary>
    public enum TIME_UNIT
    {
        SECOND,
        MINUTE,
        HOUR,
        DAY
    }
}
