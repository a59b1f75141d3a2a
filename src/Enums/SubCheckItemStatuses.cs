namespace Weltetor.Wildcat.Shared.Enums;

/// <summary>
/// Statuses for subordinate items under a <see cref="CheckItemStatuses"/> item
/// </summary>
[Flags]
public enum SubCheckItemStatuses
{
 /// <summary>
 /// The bit values differ from CheckItemStatuses, e.g. Locked is 8 in both but Incomplete is 4 here
 /// and 32 there, so a cast between the two enums gives the wrong flags.
 /// </summary>
 None = 0,
 /// <summary>
 /// This will only be true when the parent is true...
 /// </summary>
 Forwarded = 1 << 0, // 1
 Ticketed = 1 << 1, // 2
 Incomplete = 1 << 2, // 4
 Locked = 1 << 3 // 8
}
