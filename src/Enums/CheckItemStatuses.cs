namespace Weltetor.Wildcat.Shared.Enums;

[Flags]
public enum CheckItemStatuses
{
 /// <summary>
 /// These are Flags, so an item can hold several statuses at once, e.g. Ticketed | Locked = 10.
 /// Test them with HasFlag or a bitwise AND rather than ==.
 /// </summary>
 None = 0,
 /// <summary>
 /// This can only be override by ticket...
 /// </summary>
 Forwarded = 1 << 0, // 1
 Ticketed = 1 << 1, // 2
 Preview = 1 << 2, // 4
 Locked = 1 << 3, // 8
 Stopped = 1 << 4, // 16
 Incomplete = 1 << 5, // 32
}
