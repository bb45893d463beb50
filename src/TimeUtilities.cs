using System;

/// <summary>
/// Unix times, in whole seconds since 1970-01-01 UTC, as the game server sends them. Global, since
/// some callers do not import Utilities.
/// </summary>
public static class TimeUtilities
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// The UTC time of a Unix time.
    /// </summary>
    public static DateTime GetDateTimeFromEposh(int seconds)
    {
        return Epoch.AddSeconds(seconds);
    }

    /// <summary>
    /// The Unix time of a time, which the caller gives in UTC.
    /// </summary>
    public static int GetEposhTimeFor(DateTime dateTime)
    {
        return (int)(dateTime - Epoch).TotalSeconds;
    }

    /// <summary>
    /// Midnight of the latest day, on or before the time, that is the given first day of the week.
    /// </summary>
    public static DateTime StartOfWeek(this DateTime dateTime, DayOfWeek startOfWeek)
    {
        int daysBack = (7 + (dateTime.DayOfWeek - startOfWeek)) % 7;
        return dateTime.Date.AddDays(-daysBack);
    }
}
