/*
 * Values start at 1, so default(AttendeeStatuses), which is 0, names no member.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum AttendeeStatuses
{
  Pending = 1,
  Confirmed = 2
}
