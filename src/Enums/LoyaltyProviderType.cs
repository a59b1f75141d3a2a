/*
 * Its one member is 1, so the default value 0 names no provider.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum LoyaltyProviderType
{
  Como = 1,
}
