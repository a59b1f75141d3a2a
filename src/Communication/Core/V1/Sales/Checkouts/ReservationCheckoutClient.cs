/*
 * Implements the checkout client by packing each method's arguments into the matching command and
 * creating a protobuf-net.Grpc proxy for IReservationCheckoutService over the channel held by
 * BaseClient. It then sends the command through ExecuteWithErrorHandlingAsync. GetCallContext
 * builds each request's call context from the caller's correlation id provider, the timeout read
 * once in the constructor, and the caller's cancellation token. All three methods follow the same
 * order: build the command, create the proxy, then make the call inside the wrapper.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Cancel;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Refund;
using Weltetor.Wildcat.Shared.Services;
using Grpc.Core;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts;

public class ReservationCheckoutClient : BaseClient, IReservationCheckoutClient
{
    private readonly TimeSpan _timeout;

    public ReservationCheckoutClient(IOptions<ClientOptions> options, ILogger logger)
        : base(options, logger)
    {
        // TimeOut is read as seconds, so a configured value of 30 gives a 30-second TimeSpan,
        // which every call then passes to GetCallContext.
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    public async Task<CreateReservationCheckoutCommandResponse> CreateAsync(
        Guid outletId,
        Guid tenantId,
        Guid reservationId,
        string currency,
        decimal? depositAmount,
        decimal? reservationFee,
        List<PackageLine>? packageLines,
        string? guestEmail,
        string? guestPhone,
        string? languageCode,
        string idempotencyKey,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // Arguments are passed through unchanged; nothing here checks the ids, amounts or package
        // lines before sending.
        var command = new CreateReservationCheckoutCommand(
            outletId,
            tenantId,
            reservationId,
            currency,
            depositAmount,
            reservationFee,
            packageLines,
            guestEmail,
            guestPhone,
            languageCode,
            idempotencyKey);

        // A new proxy is created on every call, while the underlying channel is the shared one
        // from the base class.
        var checkoutService = GrpcClientFactory.CreateGrpcService<IReservationCheckoutService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            // The call context is built inside the lambda, so it is created when the wrapper runs
            // the call, not before.
            return await checkoutService.CreateAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    public async Task<CancelReservationCheckoutCommandResponse> CancelAsync(
        Guid outletId,
        Guid checkoutId,
        Guid reservationId,
        string idempotencyKey,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var command = new CancelReservationCheckoutCommand(
            outletId,
            checkoutId,
            reservationId,
            idempotencyKey);

        var checkoutService = GrpcClientFactory.CreateGrpcService<IReservationCheckoutService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkoutService.CancelAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    public async Task<RefundReservationCheckoutCommandResponse> RefundAsync(
        Guid outletId,
        Guid checkoutId,
        Guid reservationId,
        decimal refundAmount,
        string reason,
        string idempotencyKey,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var command = new RefundReservationCheckoutCommand(
            outletId,
            checkoutId,
            reservationId,
            refundAmount,
            reason,
            idempotencyKey);

        var checkoutService = GrpcClientFactory.CreateGrpcService<IReservationCheckoutService>(_grpcChannel);

        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkoutService.RefundAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }
}
