/*
 * AddedToPaymentAmount is 0 and therefore the default; SeperateTipPayment is 1.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum ShowTipAs
{
  AddedToPaymentAmount = 0,
  SeperateTipPayment = 1
}
