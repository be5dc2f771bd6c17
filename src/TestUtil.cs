using System;

/// <summary>Helpers of the framework's tests.</summary>
public static class TestUtil
{
    /// <summary>The unix time of a date, in seconds.</summary>
    public static long UnixTimestampFromDateTime(DateTime date)
    {
        return new DateTimeOffset(date.ToUniversalTime()).ToUnixTimeSeconds();
    }
}
