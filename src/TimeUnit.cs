/// <summary>
/// Unit of a build or grind time; BaseController.TimeUnitToSeconds converts it.
/// </summary>
public enum TimeUnit
{
    TIMEUNIT_SECOND,
    TIMEUNIT_MINUTE,
    TIMEUNIT_HOUR
}
