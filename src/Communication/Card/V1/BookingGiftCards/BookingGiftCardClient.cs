/*
 * Wraps a code-first gRPC gift card service with one method per remote operation: value read,
 * debit, cancel, restore and product return. The constructor builds the service proxy once from
 * the base class channel and fixes a timeout from the options. Each method then builds a new call
 * context from the caller's correlation id provider, that timeout and the cancellation token, and
 * hands the remote call to the base class error wrapper. No field changes after construction, so
 * the methods can be called in any order.
 */
using Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;
using Weltetor.Wildcat.Shared.Services;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards;

public sealed class BookingGiftCardClient : BaseClient, IBookingGiftCardClient
{
    /// <summary>
    /// Deadline for every call, read as seconds from the options; a TimeOut of 30 gives each remote
    /// operation 30 seconds.
    /// </summary>
    private readonly TimeSpan _timeout;
    private readonly IBookingGiftCardService _service;

    public BookingGiftCardClient(
        IOptions<ClientOptions> options,
        ILogger logger)
        : base(options, logger)
    {
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
        // The proxy is created once here and reused by all five methods over the channel set up by
        // the base class.
        _service = _grpcChannel.CreateGrpcService<IBookingGiftCardService>();
    }

    // ------------------------------------------------------------
    // Read
    // ------------------------------------------------------------
    public Task<BookingGiftCardValueResponse> GetValueAsync(
        BookingGiftCardValueQuery query,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // The remote call is made when the wrapper runs this lambda; AsTask turns the proxy's
        // ValueTask into the Task the lambda must return.
        return ExecuteWithErrorHandlingAsync(() =>
            _service.GetValueAsync(
                query,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken)
            ).AsTask()
        );
    }

    // ------------------------------------------------------------
    // Debit (cobro parcial)
    // ------------------------------------------------------------
    public Task<DebitBookingGiftCardResponse> DebitAsync(
        DebitBookingGiftCardCommand command,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        // As with the read, a new call context is built per request, so each debit carries its own
        // correlation id and cancellation token.
        return ExecuteWithErrorHandlingAsync(() =>
            _service.DebitAsync(
                command,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken)
            ).AsTask()
        );
    }

    // ------------------------------------------------------------
    // Cancel (no-show / cancelación)
    // ------------------------------------------------------------
    public Task<CancelBookingGiftCardResponse> CancelAsync(
        CancelBookingGiftCardCommand command,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        return ExecuteWithErrorHandlingAsync(() =>
            _service.CancelAsync(
                command,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken)
            ).AsTask()
        );
    }

    // ------------------------------------------------------------
    // Restore (reverso de cobro)
    // ------------------------------------------------------------
    public Task<RestoreBookingGiftCardResponse> RestoreAsync(
        RestoreBookingGiftCardCommand command,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        return ExecuteWithErrorHandlingAsync(() =>
            _service.RestoreAsync(
                command,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken)
            ).AsTask()
        );
    }

    // ------------------------------------------------------------
    // Return products (devolución al cliente)
    // ------------------------------------------------------------
    public Task<ReturnBookingGiftProductsResponse> ReturnProductsAsync(
        ReturnBookingGiftProductsCommand command,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        return ExecuteWithErrorHandlingAsync(() =>
            _service.ReturnProductsAsync(
                command,
                GetCallContext(correlationIdProvider, _timeout, cancellationToken)
            ).AsTask()
        );
    }
}
