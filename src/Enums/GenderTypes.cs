/*
 * Unknown is 0 and therefore the default, followed by Male, Female and Other.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum GenderTypes
{
  Unknown,
  Male,
  Female,
  Other
}
