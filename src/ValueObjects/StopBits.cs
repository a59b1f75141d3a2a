/*
 * Serial stop bit settings; None is zero, and OnePointFive comes after Two.
 */
namespace Weltetor.Wildcat.Shared.ValueObjects;

public enum StopBits
{
    None,
    One,
    Two,
    OnePointFive
}
