/*
 * Guest kinds; Unknown is 0 and therefore the default.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum GuestTypes
{
  Unknown,
  Customer,
  Company
}
