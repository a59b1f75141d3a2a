/*
 * Cash is 0 and therefore the default; TipPayment is 1.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum ReduceAmountOn
{
  Cash = 0,
  TipPayment = 1
}
