/*
 * Compares two DateTime values exactly, returning negative, zero or positive like
 * DateTime.Compare.
 */
namespace Weltetor.Wildcat.Shared.Common;

public class DefaultDateTimeCompareStrategy : IDateTimeCompareStrategy
{
    public int Compare(DateTime firstTime, DateTime secondTime)
    {
        return DateTime.Compare(firstTime, secondTime);
    }
}
