/*
 * A [Flags] enum of shareable kinds using bits 1 to 8, which can be combined; None is 0.
 */
namespace Weltetor.Wildcat.Shared.Enums;

[Flags]
public enum ShareableTypes
{
  None = 0,

  Product = 1 << 0, // 1
  Ingredient = 1 << 1, // 2
  AddOnGroup = 1 << 2, // 4
  MenuTree = 1 << 3, // 8
}
