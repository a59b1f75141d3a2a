/*
 * Implicit values are Home 0, Work 1 and Other 2, so reordering the members changes their numbers.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum AddressTypes
{
  Home,
  Work,
  Other
}
