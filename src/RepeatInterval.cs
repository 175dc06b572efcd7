/// <summary>
/// Repeat periods for scheduling, from NONE up to YEAR.
/// </summary>
public enum RepeatInterval
{
    NONE,
    MINUTE,
    HOUR,
    DAY,
    WEEK,
    MONTH,
    YEAR
}
