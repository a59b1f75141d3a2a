/*
 * Kinds of media owner, each tagged with a Directory attribute whose text equals the member name.
 */
using Weltetor.Wildcat.Shared.Attributes;

namespace Weltetor.Wildcat.Shared.Enums;

public enum MediaEntityTypes
{
  [Directory("Unknown")]
  Unknown = 0,
  [Directory("Outlet")]
  Outlet = 1,
  [Directory("Product")]
  Product = 2,
  [Directory("GiftCardAddOn")]
  GiftCardAddOn = 3
}
