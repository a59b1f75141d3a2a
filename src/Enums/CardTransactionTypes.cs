/*
 * Unknown is -1 and each later member counts up from it, so Purchased is 0 and Converted is 7.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum CardTransactionTypes
{
  Unknown = -1,
  Purchased,
  Used,
  Refunded,
  Renewed,
  Failed,
  Import,
  Revenue,
  Converted
}
