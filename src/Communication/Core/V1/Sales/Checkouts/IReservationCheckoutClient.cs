/*
 * Declares the caller-facing contract for creating, cancelling and refunding a reservation
 * checkout, taking plain arguments instead of command objects. Every method also takes an
 * idempotency key, a correlation id provider and a cancellation token, and returns the matching
 * response type from the command namespaces.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Cancel;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Refund;
using Weltetor.Wildcat.Shared.Services;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts;

public interface IReservationCheckoutClient
{
    /// <summary>
    /// Only currency and the idempotency key are non-nullable strings; the amounts, package lines
    /// and guest contact details may be null.
    /// </summary>
    Task<CreateReservationCheckoutCommandResponse> CreateAsync(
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
        CancellationToken cancellationToken);

    Task<CancelReservationCheckoutCommandResponse> CancelAsync(
        Guid outletId,
        Guid checkoutId,
        Guid reservationId,
        string idempotencyKey,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);

    /// <summary>
    /// Unlike cancel, refund carries an amount and a reason.
    /// </summary>
    Task<RefundReservationCheckoutCommandResponse> RefundAsync(
        Guid outletId,
        Guid checkoutId,
        Guid reservationId,
        decimal refundAmount,
        string reason,
        string idempotencyKey,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);
}
