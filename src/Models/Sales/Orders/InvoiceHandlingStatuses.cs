/*
 * Invoice and refund handling flags with no zero member, so InvoiceHandled|RefundUnHandled is 6.
 */
using System;

namespace Weltetor.Wildcat.Shared.Models.Sales.Orders;

[Flags]
public enum InvoiceHandlingStatuses
{
	InvoiceUnHandled = 1,
	InvoiceHandled = 2,
	RefundUnHandled = 4, 
	RefundHandled = 8
}
