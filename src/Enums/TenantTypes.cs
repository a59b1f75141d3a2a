/*
 * Test is 0, so an unset value reads as Test.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum TenantTypes
{
  Test,
  Live
}
