/*
 * Gives callers typed async methods for the voucher basis gRPC service. These cover list, detail,
 * slim list, draft, sales start date, draft-sales and payment method summation queries, plus two
 * voucher creation commands. Every method follows the same path: wrap the arguments in a query or
 * command object, create a code-first proxy for IVoucherBasesService from the channel held by
 * BaseClient, and await the remote call inside ExecuteWithErrorHandlingAsync. Each call gets a
 * context built from the caller's correlation id provider, the timeout fixed at construction and
 * the caller's cancellation token.
 */
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.DraftVoucherSales;
using Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.Summation.PaymentMethod;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Services;
using Grpc.Core;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases;

/// <summary>
/// Takes the gRPC channel, the call context builder and the error-handling wrapper from BaseClient,
/// and adds only the timeout and the service-specific methods.
/// </summary>
public class VoucherBasesClient : BaseClient, IVoucherBasesClient
{
    private readonly TimeSpan _timeout;

    public VoucherBasesClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
    {
        // Options give the timeout in seconds, and it is read only once, here: a TimeOut of 30
        // gives a 30-second limit on every call this instance makes. Later changes to the options
        // do not reach a client that is already built.
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    public async Task<V0.Queries.DetailList.DetailListVoucherBasisQueryResponse> ListVoucherBasis(Guid outletId,
        DateTime publishedStartDate, DateTime publishedEndDate, IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var query = new V0.Queries.DetailList.DetailListVoucherBasisQuery(outletId, publishedStartDate, publishedEndDate);

        // A fresh proxy is created from the shared channel on each call, so this class keeps no
        // proxy between calls.
        var voucherBasesService = _grpcChannel.CreateGrpcService<IVoucherBasesService>();
        // The lambda defers the remote call until ExecuteWithErrorHandlingAsync invokes it, and
        // the call context is built inside the lambda each time it runs.
        return await ExecuteWithErrorHandlingAsync(async () => await voucherBasesService.GetVoucherBases(query, GetCallContext(correlationIdProvider, _timeout,
            cancellationToken)));
    }

    public async Task<V0.Queries.ClientDetailList.ClientDetailListVoucherBasisQueryResponse> ListClientVoucherBasis(
        Guid outletId,
        DateTime publishedStartDate, DateTime publishedEndDate, IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // Uses the same published date window as ListVoucherBasis, passed unchanged; only the
        // client-level query type and service method differ.
        var query = new V0.Queries.ClientDetailList.ClientDetailListVoucherBasisQuery(outletId, publishedStartDate,
            publishedEndDate);

        var voucherBasesService = _grpcChannel.CreateGrpcService<IVoucherBasesService>();
        return await ExecuteWithErrorHandlingAsync(async () => await voucherBasesService.GetClientVoucherBases(
            query, GetCallContext(correlationIdProvider, _timeout,
                cancellationToken)));
    }

    public async Task<V0.Queries.Detail.DetailVoucherBasisQueryResponse> GetVoucherBasis(Guid id, Guid outletId,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var query = new V0.Queries.Detail.DetailVoucherBasisQuery(id, outletId);

        var voucherBasesService = _grpcChannel.CreateGrpcService<IVoucherBasesService>();
        return await ExecuteWithErrorHandlingAsync(async () => await voucherBasesService.GetVoucherBasis(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<V0.Queries.SlimList.SlimListVoucherBasisQueryResponse> ListSlimVoucherBasis(Guid outletId,
        List<Guid> voucherBasisIds, IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // Narrows the lookup to the given voucher basis ids within the outlet; the list goes to
        // the query exactly as the caller passed it.
        var query = new V0.Queries.SlimList.SlimListVoucherBasisQuery(outletId, voucherBasisIds);

        var voucherBasesService = _grpcChannel.CreateGrpcService<IVoucherBasesService>();
        return await ExecuteWithErrorHandlingAsync(async () => await voucherBasesService.GetSlimVoucherBases(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<V0.Queries.Draft.DraftVoucherBasisQueryResponse> GetDraftVoucherBasis(Guid outletId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // Only the outlet id is needed to ask for the draft; no basis id is involved.
        var query = new V0.Queries.Draft.DraftVoucherBasisQuery(outletId);

        var voucherBasesService = _grpcChannel.CreateGrpcService<IVoucherBasesService>();
        return await ExecuteWithErrorHandlingAsync(async () => await voucherBasesService.GetDraftVoucherBasis(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<V0.Commands.CreateVoucher.CreateVoucherCommandResponse> CreateVoucher(
        Guid voucherBasisId,
        Guid outletId,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var voucherBasesService = _grpcChannel.CreateGrpcService<IVoucherBasesService>();
        // The command takes the outlet id first and the voucher basis id second, the reverse of
        // this method's parameter order. Both are Guid, so a swap would still compile but send the
        // ids in the wrong roles.
        var command = new V0.Commands.CreateVoucher.CreateVoucherCommand(outletId, voucherBasisId);
        return await ExecuteWithErrorHandlingAsync(async () => await voucherBasesService.CreateVoucher(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }
    
    public async Task<V0.Commands.CreateSettlementReportVoucher.CreateSettlementReportVoucherCommandResponse>
        CreateSettlementReportVoucher(Guid settlementReportId, Guid outletId,
            IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var voucherBasesService = _grpcChannel.CreateGrpcService<IVoucherBasesService>();
        // Uses the same reversed order as CreateVoucher: outlet id first, then the settlement
        // report id.
        var command =
            new V0.Commands.CreateSettlementReportVoucher.CreateSettlementReportVoucherCommand(outletId,
                settlementReportId);

        return await ExecuteWithErrorHandlingAsync(async () =>
            await voucherBasesService.CreateSettlementReportVoucher(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<V0.Queries.DetailSalesStartDate.DetailSalesStartDateResponse> GetVoucherBasisSalesStartDate(Guid id,
        Guid outletId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var voucherBasesService = _grpcChannel.CreateGrpcService<IVoucherBasesService>();
        // Here the proxy is created before the query, unlike most methods; the order has no effect
        // because neither step uses the other.
        var query = new V0.Queries.DetailSalesStartDate.DetailSalesStartDateQuery(id, outletId);

        return await ExecuteWithErrorHandlingAsync(async () =>
            await voucherBasesService.GetVoucherBasisSalesStartDate(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<V0.Queries.DraftVoucherSales.DraftVoucherSalesQueryResponse> AnyDraftVoucherSales(Guid tenantId,
        IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // Scoped by tenant rather than outlet, so this is the one query here that carries no
        // outlet id.
        var query = new DraftVoucherSalesQuery(tenantId);
        
        var voucherBasesService = _grpcChannel.CreateGrpcService<IVoucherBasesService>();
        return await ExecuteWithErrorHandlingAsync(async () =>
            await voucherBasesService.AnyDraftVoucherSales(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public async Task<V0.Queries.Summation.PaymentMethod.PaymentMethodSummationQueryResponse> GetPaymentMethodSummation(Guid outletId, DateTime from,
        DateTime to, PaymentMethodTypes paymentMethodType, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // The from and to bounds are passed in the order received, with no check, so a from later
        // than to reaches the service as is.
        var query = new PaymentMethodSummationQuery(outletId, from, to, paymentMethodType);
      
        var voucherBasesService = _grpcChannel.CreateGrpcService<IVoucherBasesService>();
        return await ExecuteWithErrorHandlingAsync(async () =>
            await voucherBasesService.GetPaymentMethodSummation(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }
}
