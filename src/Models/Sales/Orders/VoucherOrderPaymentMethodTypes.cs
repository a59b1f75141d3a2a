using System;

namespace Weltetor.Wildcat.Shared.Models.Sales.Orders;

/// <summary>
/// Flag set of payment methods; None is zero and Card|Cash is 6.
/// </summary>
[Flags]
public enum VoucherOrderPaymentMethodTypes
{
	None = 0,
	Other = 1,
	Card = 2,
	Cash = 4,
	Invoice = 8,
	Custom = 16,
	External = 32,
}
