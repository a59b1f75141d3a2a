/*
 * Marked Obsolete, so any use raises a compiler warning; Room is 0 and Reservation is 1.
 */
namespace Weltetor.Wildcat.Shared.Enums;

[Obsolete("Mews is no longer supported")]
public enum MewsInfoTypes
{
  Room,
  Reservation
}
