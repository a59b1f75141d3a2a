/*
 * Opened is 0 and therefore the default; Closed is 1.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum OpeningHoursStates
{
  Opened,
  Closed
}
