/*
 * Dark is 0 and therefore the default theme; Light is 1.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum PosThemes
{
  Dark,
  Light
}
