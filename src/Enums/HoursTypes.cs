/*
 * Normal hours are 0 and Exception is 1.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum HoursTypes
{
  Normal,
  Exception
}
