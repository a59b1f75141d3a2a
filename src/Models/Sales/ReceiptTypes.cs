/*
 * Receipt kind: Purchase is zero and so the default, Refund is one.
 */
namespace Weltetor.Wildcat.Shared.Models.Sales;

public enum ReceiptTypes
{
    Purchase = 0,
    Refund = 1,
}
