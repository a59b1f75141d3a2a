/*
 * gRPC contract backing the order queries; each method takes a single query object and an optional
 * CallContext, the shape protobuf-net.Grpc needs to map a unary call.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.Details;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.DetailedList;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.Revenue;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.UnhandledInvoiceOrders;

using ProtoBuf.Grpc;

using System.ServiceModel;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders;

[ServiceContract(Name = CoreConstants.Grpc.Services.Orders.Order_v1)]
public interface IOrderService
{
    ValueTask<DetailOrderQueryResponse> GetOrderDetailAsync(DetailOrderQuery query, CallContext context = default);
    ValueTask<DetailedListOrderQueryResponse> GetOrderDetailsByOutletIdAsync(DetailedListOrderQuery query
        , CallContext context = default);
    /// <summary>
    /// Its name differs from the client abstraction's GetUnhandledInvoiceOrdersAsync, so searches
    /// by name must cover both.
    /// </summary>
    ValueTask<UnhandledInvoiceOrdersQueryResponse> GetInvoiceUnhandledOrdersAsync(UnhandledInvoiceOrdersQuery query
        , CallContext context = default);
    /// <summary>
    /// Named after revenue per day, while the client method is GetRevenueAsync.
    /// </summary>
    ValueTask<RevenueQueryResponse> GetRevenueFromOrdersPerDayFromDateAsync(RevenueQuery query, CallContext context = default);
}
