/*
 * Wraps the check gRPC service behind ICheckService so callers make typed, awaitable calls for
 * reservation checks, payments, gift cards and table checks. Every public method follows one
 * pattern. It builds an ICheckService proxy over the channel inherited from BaseClient. It then
 * runs the remote call inside BaseClient's ExecuteWithErrorHandlingAsync, with a call context made
 * by GetCallContext from the caller's correlation id provider, the cancellation token and the
 * shared timeout. The timeout is the only state this class adds. No method depends on another
 * having run first, so callers must order related calls themselves.
 */
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.ActivateReservation;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.CompleteReservationPayment;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.OpenReservationTableChecks;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.PayReservationGiftCard;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.ProtectReservationGiftProducts;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.ReassignReservation;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.RefundReservationPayment;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.RemoveEmptyReservationTableChecks;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.SettleReservation;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.StartReservationPayment;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.CreateReservation;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.UpdateReservation;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Queries.ReservationAmounts;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Queries.ReservationChecks;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Queries.ReservationDetails;
using Weltetor.Wildcat.Shared.Services;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks;

/// <summary>
/// Client for interacting with the checks gRPC service.
/// Provides methods for making calls to the server.
/// </summary>
public class CheckClient(IOptions<ClientOptions> options, ILogger logger)
    : BaseClient(options, logger), ICheckClient
{
    /// <summary>
    /// Computed once when the client is built. TimeOut is read as a count of seconds, so a
    /// configured value of 30 gives a 30-second span that every method below passes to
    /// GetCallContext. Because the span is captured in this field, a later change to the options
    /// value does not reach an existing instance.
    /// </summary>
    private readonly TimeSpan _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);

    /// <summary>
    /// Sends a "create reservation" request to the gRPC service and returns the response.
    /// </summary>
    /// <param name="cancellationToken">Represents the request token cancellation.</param>
    /// <returns>gRPC service response.</returns>
    public async Task<CreateReservationCheckCommandResponse> CreateReservationAsync(
        CreateReservationCheckCommand request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // A new proxy is created on each call over the channel held by BaseClient. It is made
        // before the wrapper lambda runs, so an exception while creating it is not routed through
        // ExecuteWithErrorHandlingAsync.
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        // The remote call is handed to BaseClient as a lambda, so whatever
        // ExecuteWithErrorHandlingAsync does with exceptions applies to the call, and its result
        // is what this method returns.
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            // The call context is built inside the lambda from the correlation id provider, the
            // shared _timeout and the caller's token, so these three reach the call only through
            // that context. The request object is passed on with no change or check in this
            // client.
            return await checkService.CreateReservationAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Sends a "activate reservation" request to the gRPC service and returns the response.
    /// </summary>
    /// <param name="cancellationToken">Represents the request token cancellation.</param>
    /// <returns>gRPC service response.</returns>
    public async Task<ActivateReservationCheckCommandResponse> ActivateReservationAsync(
        ActivateReservationCheckCommand request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // Same sequence as CreateReservationAsync: a fresh proxy, a wrapped call and a per-call
        // context. Only the request and response types and the ICheckService method differ.
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkService.ActivateReservationAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Sends a "settle reservation" request to the gRPC service and returns the response.
    /// </summary>
    /// <param name="cancellationToken">Represents the request token cancellation.</param>
    /// <returns>gRPC service response.</returns>
    public async Task<SettleReservationCheckCommandResponse> SettleReservationAsync(
        SettleReservationCheckCommand request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // The settle command is forwarded unchanged. This method has no logic beyond forwarding,
        // so any rule about when a reservation may be settled is not enforced here.
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkService.SettleReservationAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Sends a "start reservation payment" request to the gRPC service and returns the response.
    /// </summary>
    /// <param name="cancellationToken">Represents the request token cancellation.</param>
    /// <returns>gRPC service response.</returns>
    public async Task<StartReservationPaymentCommandResponse> StartReservationPaymentAsync(
        StartReservationPaymentCommand request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // Starting and completing a payment are separate calls. This client keeps no state between
        // them, so it neither tracks nor enforces their order, and the caller must sequence them.
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkService.StartReservationPaymentAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Sends a "complete reservation payment" request to the gRPC service and returns the response.
    /// </summary>
    /// <param name="cancellationToken">Represents the request token cancellation.</param>
    /// <returns>gRPC service response.</returns>
    public async Task<CompleteReservationPaymentCommandResponse> CompleteReservationPaymentAsync(
        CompleteReservationPaymentCommand request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // Nothing here links this call to an earlier StartReservationPaymentAsync, because the
        // client holds no payment state between calls.
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkService.CompleteReservationPaymentAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Forwards a refund command to ICheckService.RefundReservationPaymentAsync using the same
    /// proxy, wrapper and per-call context as the other methods. The client keeps no record of
    /// payments, so it does not check what is being refunded.
    /// </summary>
    public async Task<RefundReservationPaymentCommandResponse> RefundReservationPaymentAsync(
        RefundReservationPaymentCommand request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkService.RefundReservationPaymentAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Sends an "update reservation" request to the gRPC service and returns the response.
    /// </summary>
    /// <param name="cancellationToken">Represents the request token cancellation.</param>
    /// <returns>gRPC service response.</returns>
    public async Task<UpdateReservationCheckCommandResponse> UpdateReservationAsync(
        UpdateReservationCheckCommand request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // Mirrors CreateReservationAsync, using the update command and response types.
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkService.UpdateReservationAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Sends a "get reservation" request to the gRPC service and returns the response.
    /// </summary>
    /// <param name="cancellationToken">Represents the request token cancellation.</param>
    /// <returns>gRPC service response.</returns>
    public async Task<ReservationCheckQueryResponse> GetReservationAsync(
        ReservationCheckQuery request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // Queries go through the same wrapper and timeout as commands, so reads and writes share
        // one configured timeout.
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkService.GetReservationAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Sends a "reassign reservation" request to the gRPC service and returns the response.
    /// </summary>
    /// <param name="cancellationToken">Represents the request token cancellation.</param>
    /// <returns>gRPC service response.</returns>
    public async Task<ReassignReservationCheckCommandResponse> ReassignReservationAsync(
        ReassignReservationCheckCommand request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // Forwarded unchanged like the other commands, through a proxy created for this call only.
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkService.ReassignReservationAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Returns the amounts as reported by ICheckService.GetReservationAmountsAsync. No totals are
    /// computed or cached in this client.
    /// </summary>
    public async Task<ReservationCheckAmountsQueryResponse> GetReservationAmountsAsync(
        ReservationCheckAmountsQuery request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkService.GetReservationAmountsAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Forwards the open command through the shared pattern. Repeated calls with the same request
    /// are each sent to the service, because nothing here deduplicates them.
    /// </summary>
    public async Task<OpenReservationTableChecksCommandResponse> OpenReservationTableChecksAsync(
        OpenReservationTableChecksCommand request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkService.OpenReservationTableChecksAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Reads the checks of a reservation. Unlike GetReservationAsync, it takes a
    /// GetReservationChecksQuery and returns a GetReservationChecksQueryResponse.
    /// </summary>
    public async Task<GetReservationChecksQueryResponse> GetReservationChecksAsync(
        GetReservationChecksQuery request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkService.GetReservationChecksAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Forwards the removal command without inspecting it, so which table checks count as empty is
    /// not decided in this client.
    /// </summary>
    public async Task<RemoveEmptyReservationTableChecksCommandResponse> RemoveEmptyReservationTableChecksAsync(
        RemoveEmptyReservationTableChecksCommand request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkService.RemoveEmptyReservationTableChecksAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Sends a gift card payment through ICheckService like the other commands. No gift card value
    /// is read first, so a caller that needs it must call GetBookingGiftCardValueAsync separately.
    /// </summary>
    public async Task<PayReservationGiftCardCommandResponse> PayReservationGiftCardAsync(
        PayReservationGiftCardCommand request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkService.PayReservationGiftCardAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Uses request and response types from the Card BookingGiftCards namespace, yet still goes
    /// through the ICheckService proxy with the same wrapper, timeout and correlation context.
    /// </summary>
    public async Task<BookingGiftCardValueResponse> GetBookingGiftCardValueAsync(
        BookingGiftCardValueQuery request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkService.GetBookingGiftCardValueAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }

    /// <summary>
    /// Forwards the protect command. As elsewhere, the caller's token reaches the remote call only
    /// through the context built inside the wrapped lambda.
    /// </summary>
    public async Task<ProtectReservationGiftProductsCommandResponse> ProtectReservationGiftProductsAsync(
        ProtectReservationGiftProductsCommand request,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var checkService = GrpcClientFactory.CreateGrpcService<ICheckService>(_grpcChannel);
        return await ExecuteWithErrorHandlingAsync(async () =>
        {
            return await checkService.ProtectReservationGiftProductsAsync(request,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }
}
