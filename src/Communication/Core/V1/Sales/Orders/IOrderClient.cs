/*
 * Client-side abstraction over the order service: one order's details, paged detail lists, paged
 * unhandled invoice orders, and revenue from a start date, each scoped to an outlet.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.Details;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.DetailedList;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.Revenue;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.UnhandledInvoiceOrders;
using Weltetor.Wildcat.Shared.Services;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders;

public interface IOrderClient
{
    Task<DetailOrderQueryResponse> GetOrderDetailAsync(Guid outletId, Guid orderId, IXCorrelationIdProvider correlationIdProvider
        , CancellationToken cancellationToken);
    /// <summary>
    /// from is nullable; limit precedes offset here, the reverse of the customer client, so
    /// positional arguments must follow this order.
    /// </summary>
    Task<DetailedListOrderQueryResponse> GetOrderDetailsByOutletIdAsync(Guid outletId, DateTime? from, int limit, int offset
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    Task<UnhandledInvoiceOrdersQueryResponse> GetUnhandledInvoiceOrdersAsync(Guid outletId, DateTime? from, int limit, int offset
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    /// <summary>
    /// Unlike the list calls, fromDate is required here.
    /// </summary>
    Task<RevenueQueryResponse> GetRevenueAsync(Guid outletId, DateTime fromDate
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
}
