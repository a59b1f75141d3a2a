/*
 * Wraps a date comparison strategy behind factory methods. Default compares exact DateTime values,
 * while MinutePrecision ignores seconds and can treat times up to a given number of minutes apart
 * as equal. The constructor is private, so instances come only from these factories, and Compare
 * forwards to the chosen strategy.
 */
namespace Weltetor.Wildcat.Shared.Common;

public class DateTimeComparer
{
    private readonly IDateTimeCompareStrategy _compareStrategy;

    private DateTimeComparer(IDateTimeCompareStrategy compareStrategy)
    {
        _compareStrategy = compareStrategy;
    }

    public static DateTimeComparer Default()
    {
        var compareStrategy = new DefaultDateTimeCompareStrategy();
        return new DateTimeComparer(compareStrategy);
    }

    public static DateTimeComparer MinutePrecision()
    {
        var compareStrategy = new MinutePrecisionDateTimeCompareStrategy(0);
        return new DateTimeComparer(compareStrategy);
    }

    public static DateTimeComparer MinutePrecision(int minuteOffset)
    {
        var compareStrategy = new MinutePrecisionDateTimeCompareStrategy(minuteOffset);
        return new DateTimeComparer(compareStrategy);
    }

    public int Compare(DateTime firstTime, DateTime secondTime)
    {
        return _compareStrategy.Compare(firstTime, secondTime);
    }
}
