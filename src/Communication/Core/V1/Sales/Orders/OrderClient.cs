/*
 * Runs four read-only order queries against a remote gRPC order service. Each public method packs
 * its arguments into a query object and creates an IOrderService proxy through protobuf-net.Grpc
 * over the channel held by the base class. It then makes the call inside the base class's
 * ExecuteWithErrorHandlingAsync wrapper and returns whatever that wrapper yields. Every call
 * carries a call context from GetCallContext, built from the caller's correlation-id provider, the
 * timeout fixed in the constructor and the caller's cancellation token.
 */
using ProtoBuf.Grpc.Client;

using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.Details;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.DetailedList;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.Revenue;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.UnhandledInvoiceOrders;
using Weltetor.Wildcat.Shared.Services;

using Microsoft.Extensions.Options;

using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders;

public class OrderClient : BaseClient, IOrderClient {
	/// <summary>
	/// Per-call timeout, set once in the constructor, so every call made through this instance uses
	/// the same span.
	/// </summary>
	private readonly TimeSpan _timeout;

	public OrderClient( IOptions<ClientOptions> options, ILogger logger ) : base( options, logger ) {
		// TimeOut is read as seconds, so a setting of 30 gives a 00:00:30 span on each call
		// context.
		_timeout = TimeSpan.FromSeconds( options.Value.TimeOut );
	}

	public async Task<UnhandledInvoiceOrdersQueryResponse?> GetUnhandledInvoiceOrdersAsync( Guid outletId, DateTime? from, int limit, int offset,
		IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken ) {
		// The query constructor takes limit and offset before from, which is not the order of this
		// method's parameters, so keep the argument order in step with the query type.
		var query = new UnhandledInvoiceOrdersQuery( outletId, limit, offset, from );
		// A new service proxy is made for each call, but all proxies share the one base-class
		// channel.
		var orderService = GrpcClientFactory.CreateGrpcService<IOrderService>( _grpcChannel );
		return await ExecuteWithErrorHandlingAsync( async () => {
			return await orderService.GetInvoiceUnhandledOrdersAsync( query, GetCallContext( correlationIdProvider, _timeout, cancellationToken ) );
		} );
	}

	public async Task<DetailOrderQueryResponse?> GetOrderDetailAsync( Guid outletId, Guid orderId, IXCorrelationIdProvider correlationIdProvider,
		CancellationToken cancellationToken ) {
		var query = new DetailOrderQuery( outletId, orderId );
		var orderService = GrpcClientFactory.CreateGrpcService<IOrderService>( _grpcChannel );
		return await ExecuteWithErrorHandlingAsync( async () => {
			return await orderService.GetOrderDetailAsync( query, GetCallContext( correlationIdProvider, _timeout, cancellationToken ) );
		} );
	}

	public async Task<DetailedListOrderQueryResponse?> GetOrderDetailsByOutletIdAsync( Guid outletId, DateTime? from, int limit, int offset,
		IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken ) {
		// As with the unhandled-invoice query, limit and offset come before from here.
		var query = new DetailedListOrderQuery( outletId, limit, offset, from );
		var orderService = GrpcClientFactory.CreateGrpcService<IOrderService>( _grpcChannel );
		return await ExecuteWithErrorHandlingAsync( async () => {
			return await orderService.GetOrderDetailsByOutletIdAsync( query, GetCallContext( correlationIdProvider, _timeout, cancellationToken ) );
		} );
	}

	public async Task<RevenueQueryResponse?> GetRevenueAsync( Guid outletId, DateTime fromDate, IXCorrelationIdProvider correlationIdProvider,
		CancellationToken cancellationToken ) {
		var query = new RevenueQuery( outletId, fromDate );
		var orderService = GrpcClientFactory.CreateGrpcService<IOrderService>( _grpcChannel );
		return await ExecuteWithErrorHandlingAsync( async () => {
			return await orderService.GetRevenueFromOrdersPerDayFromDateAsync( query, GetCallContext( correlationIdProvider, _timeout, cancellationToken ) );
		} );
	}
}
