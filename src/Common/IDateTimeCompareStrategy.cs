namespace Weltetor.Wildcat.Shared.Common;

/// <summary>
/// Orders two times, where a greater result means the earlier time.
/// </summary>
public interface IDateTimeCompareStrategy
{
    // Greater than is time before in this case
    int Compare(DateTime firstTime, DateTime secondTime);
}
