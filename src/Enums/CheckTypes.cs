/*
 * Check kinds; InPerson is 0 and therefore the default.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum CheckTypes
{
  InPerson = 0,
  Online = 1,
  Reservation = 2
}
